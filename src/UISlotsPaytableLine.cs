/*
 * Draws one paytable cell: a grid five boxes wide and three high with one or more win lines traced
 * across it, plus a column of 1-based line numbers on the left. Create sizes the cell from the box
 * sprite and sets up the label list, so it must run before AddLine. Each AddLine keeps the first
 * line it gets as the root that CanAddLine compares later lines against. It then adds a number
 * label, rotated segments joining the line's points and a box at every point. Finally it restacks
 * all labels with StackIndices.
 */
using UnityEngine;
using System.Collections.Generic;

/*==========================================================================================
CLASS :     UISlotsPaytableLine
==========================================================================================*/
/// <summary>
/// Paytable box showing one or more win lines.
/// </summary>
public class UISlotsPaytableLine : UINode
{
	/*----------------------------------------------------------------------------------------*/
	/* CONST                                                                                  */
	/*----------------------------------------------------------------------------------------*/
	private const float INDEX_WIDTH = 25f;

	/*----------------------------------------------------------------------------------------*/
	/* PRIVATE VARIABLES                                                                      */
	/*----------------------------------------------------------------------------------------*/
	private LineData m_Root;
	/// <summary>
	/// Number labels in the order their lines were added; StackIndices places them by their
	/// position in this list.
	/// </summary>
	private List<UINode> m_Indices;

	/*----------------------------------------------------------------------------------------*/
	/* CLASS METHODS                                                                          */
	/*----------------------------------------------------------------------------------------*/
	public static UISlotsPaytableLine		Create(					UINode _Group, string _ID, Rect _Rect)
	{
		UISlotsPaytableLine line = UITools.CreateObject<UISlotsPaytableLine>(_Group, _ID);
		// Only the position of _Rect survives: Create replaces its size with one computed from the
		// box sprite.
		line.Create(_Rect);
		
		return line;
	}
	
	/*----------------------------------------------------------------------------------------*/
	/* GETTERS & SETTERS                                                                      */
	/*----------------------------------------------------------------------------------------*/
	private UIStyle										BoxStyle
	{
		get { return UIRender.GetStyle("slots_paytable_box"); }
	}
	private UIStyle										LineStyle
	{
		get { return UIRender.GetStyle("slots_paytable_line"); }
	}
	private Rect										LineRect
	{
		// The grid area, which is the cell rect minus the index column. Example: an 875-wide cell
		// with INDEX_WIDTH 25 gives an 850-wide rect that starts 25 further right.
		get { return new Rect(this.RectInLCS.x + INDEX_WIDTH, this.RectInLCS.y, this.RectInLCS.width - INDEX_WIDTH, this.RectInLCS.height); }
	}

	/*----------------------------------------------------------------------------------------*/
	/* PUBLIC METHODS                                                                         */
	/*----------------------------------------------------------------------------------------*/
	public bool										CanAddLine(				LineData _LineData)
	{
		// A line may share this cell only if LineData.Similar finds it like the first line added
		// and LineData.Intersects finds no overlap with it; the window's line pages merge lines on
		// this test.
		return LineData.Similar(m_Root, _LineData) && ! LineData.Intersects(m_Root, _LineData);
	}

	public void										AddLine(				LineData _LineData, int _Index)
	{
		// The first line added becomes the root for CanAddLine; later lines never replace it.
		if (m_Root == null)
		{
			m_Root = _LineData;
		}

		// The cell is three boxes high, so each label gets a third of its height.
		float indexHeight = this.RectInLCS.height / 3;
		// Labels show the line's position as 1-based, so index 0 shows as 1.
		int index = _Index + 1;
		int lineIndex = _LineData.Offsets[0];

		// The starting row comes from the line's first offset, but StackIndices right after sets
		// this label's rect again by its place in m_Indices.
		UINode indexContainer = UIText.Create(this, "index", new Rect(0f, indexHeight * lineIndex, INDEX_WIDTH, indexHeight), index.ToString(), UIRender.GetStyle("slots_paytable_line_index"));
		m_Indices.Add(indexContainer);
		StackIndices();
		
		UIStyle boxStyle = this.BoxStyle;
		UISize boxSize = boxStyle.SpriteSize;
		UIStyle lineStyle = this.LineStyle;

		Color color = SlotsUtils.GetLineTotalColor(_LineData.Color);

		UINode lineContainer = UINode.Create(this, "lines", this.LineRect, false);
		lineContainer.OptimizeStrategy = UIOptimizeStrategy.Parallel;
		// Consecutive points are joined by segments in the loop below, and each point also gets a
		// box in the foreground loop.
		Vector2[] points = SlotsUtils.GetPoints(boxSize, _LineData.Offsets, true);
		for (int i = 1; i < points.Length; ++i)
		{
			Vector2 point = points[i - 1];
			Vector2 nextPoint = points[i];

			Vector2 forward = nextPoint - point;
			// For a 2D vector the cross product's z equals -forward.y, so its sign supplies the
			// direction that Vector2.Angle's unsigned result lacks. Example: forward (10,-10)
			// gives z 10, direction -1 and angle -45; forward (10,10) gives angle 45.
			float direction = (Vector3.Cross(forward, Vector2.right).z > 0 ? -1 : 1);
			float angle = Vector2.Angle(forward, Vector2.right) * direction;
			float distance = forward.magnitude;

			// A bar 4 units tall and as long as the segment, starting at the first point. The next
			// lines move it up by 2 so it is centred on the point before the rotation is set.
			UIImage line = UIImage.Create(lineContainer, "line", new Rect(point.x, point.y, distance, 4f), lineStyle);
			Rect rect = line.RectInLCS;
			rect.y -= rect.height / 2;
			line.RectInLCS = rect;
			line.Color = color;
			line.transform.eulerAngles = new Vector3(0f, 0f, angle);
		}

		// Boxes go in their own container, created after the segment container, one per point,
		// each centred by subtracting half the box size.
		UINode foregroundContainer = UINode.Create(this, "foreground", this.LineRect, false);
		foregroundContainer.OptimizeStrategy = UIOptimizeStrategy.Parallel;
		foreach (Vector2 point in points)
		{
			UIImage.Create(foregroundContainer, "foreground", new Rect(point.x - boxSize.width / 2, point.y - boxSize.height / 2, boxSize.width, boxSize.height), boxStyle).Color = color;
		}
	}

	public override void							Create(					Rect _Rect)
	{
		m_Indices = new List<UINode>();

		UIStyle boxStyle = this.BoxStyle;
		UISize boxSize = boxStyle.SpriteSize;
		// The cell is always five boxes wide and three high plus the index column, whatever size
		// _Rect has.
		float width = boxSize.width * 5f;
		float height = boxSize.height * 3f;
		base.Create(new Rect(_Rect.x, _Rect.y, width + INDEX_WIDTH, height));

		// Translucent backdrop (alpha 96 of 255) under the grid only, not under the index column.
		UIImage.Create(this, "background", new Rect(INDEX_WIDTH, 0f, width, height), boxStyle).Color = new Color32(255, 255, 255, 96);
	}

	/*----------------------------------------------------------------------------------------*/
	/* PRIVATE METHODS                                                                        */
	/*----------------------------------------------------------------------------------------*/
	private void									StackIndices()
	{
		// Nothing to lay out before the first line is added.
		if (m_Indices == null || m_Indices.Count == 0)
			return;

		float indexHeight = this.RectInLCS.height / 3;

		// A single label is centred vertically in the cell.
		if (m_Indices.Count == 1 && m_Indices[0].IsNotNULL())
		{
			UINode index = m_Indices[0];
			index.Rect = new Rect(0f, this.RectInLCS.center.y - indexHeight / 2, INDEX_WIDTH, indexHeight);
		}
		else if (m_Indices.Count == 2 && m_Indices[0].IsNotNULL() && m_Indices[1].IsNotNULL())
		{
			// Two labels go to the top and bottom rows, leaving the middle row empty. Example: a
			// 180-high cell puts them at y 0 and y 120.
			UINode top = m_Indices[0];
			UINode bottom = m_Indices[1];
			top.Rect = new Rect(0f, 0f, INDEX_WIDTH, indexHeight);
			bottom.Rect = new Rect(0f, this.RectInLCS.height - indexHeight, INDEX_WIDTH, indexHeight);
		}
		else
		{
			// Otherwise labels fill the rows downward in list order; this branch also handles two
			// labels where one is null.
			for (int i = 0; i < m_Indices.Count; ++i)
			{
				UINode index = m_Indices[i];
				if (index.IsNotNULL())
				{
					index.Rect = new Rect(0f, indexHeight * i, INDEX_WIDTH, indexHeight);
				}
			}
		}
	}
}
