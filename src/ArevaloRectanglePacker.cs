/*
 * Packs rectangles into a fixed area by placing each one at an anchor, a candidate top-left
 * corner, and keeps placements so they can be found or removed by id. TryPack grows a working area
 * from 1x1 by doubling until some anchor fits, then adds the new rectangle's right and bottom
 * corners as anchors. Anchors are kept sorted by X+Y, and every placed rectangle is also stored in
 * a RectCluster tree so overlap tests can skip distant rectangles. The packed list, the anchor
 * list and the cluster must change together, which PlaceRect and RemoveRect do.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArevaloRectanglePacker : RectanglePacker
{
	/// <summary>
	/// Working area that placements must fit in; starts at 1x1 and is only grown, by
	/// SelectAnchorRecursive, up to the full packing area.
	/// </summary>
	int actualPackingAreaWidth;
	int actualPackingAreaHeight;

	List<Rectangle> packedRectangles;
	/// <summary>
	/// Candidate top-left corners, kept in ascending X+Y order by InsertAnchor; starts with the
	/// origin only.
	/// </summary>
	List<Point> anchors;

	/// <summary>
	/// Last id handed out; TryPack pre-increments it, so the first rectangle gets id 1.
	/// </summary>
	int m_IdCounter;

	/// <summary>
	/// Spatial index over the full packing area holding every packed rectangle, queried by IsFree.
	/// </summary>
	RectCluster m_Cluster;

	public ArevaloRectanglePacker(int _PackingAreaWidth, int _PackingAreaHeight)
		: base (_PackingAreaWidth, _PackingAreaHeight)
	{
		packedRectangles = new List<Rectangle>();
		anchors = new List<Point>();

		anchors.Add(new Point(0, 0));

		// A 1x1 start keeps packing in the top-left until a rectangle needs more room.
		actualPackingAreaWidth = 1; 
		actualPackingAreaHeight = 1;

		m_Cluster = new RectCluster(new Rectangle(0, 0, _PackingAreaWidth, _PackingAreaHeight));
	}

	/// <summary>
	/// Continues from another packer's state inside a new area size. The rectangle and anchor lists
	/// are assigned by reference, so both packers use the same lists; only the cluster is rebuilt
	/// for the new bounds.
	/// </summary>
	public ArevaloRectanglePacker(int _PackingAreaWidth, int _PackingAreaHeight, ArevaloRectanglePacker _SourcePacker)
		: base(_PackingAreaWidth, _PackingAreaHeight)
	{
		packedRectangles = _SourcePacker.packedRectangles;
		anchors = _SourcePacker.anchors;

		actualPackingAreaHeight = _SourcePacker.actualPackingAreaHeight;
		actualPackingAreaWidth = _SourcePacker.actualPackingAreaWidth;

		m_IdCounter = _SourcePacker.m_IdCounter;

		m_Cluster = new RectCluster(new Rectangle(0, 0, _PackingAreaWidth, _PackingAreaHeight));
		// Refill the new cluster so overlap tests see every rectangle already placed.
		foreach (var rect in packedRectangles)
		{
			m_Cluster.PutRect(rect);
		}
	}

	/// <summary>
	/// Full packing area, not the grown working area.
	/// </summary>
	public Vector2 Size
	{
		get
		{
			return new Vector2(PackingAreaWidth, PackingAreaHeight);
		}
	}

	/// <summary>
	/// Unknown ids are ignored. Otherwise the rectangle leaves the cluster and the list, the two
	/// anchors it created are dropped, and its top-left corner becomes an anchor again so the space
	/// can be reused.
	/// </summary>
	public override void RemoveRect(int _RectId)
	{
		Rectangle rect = GetRectangle(_RectId);
		if (rect == null)
		{
			return;
		}

		m_Cluster.RemoveRect(rect);

		packedRectangles.Remove(rect);

		foreach (var anchor in rect.Anchors)
		{
			RemoveAnchor(anchor);
		}

		InsertAnchor(new Point(rect.X, rect.Y));
	}

	public override Rectangle GetRectangle(int _RectId)
	{
		return packedRectangles.Find((_Item) =>
		{
			return _Item.Id == _RectId;
		});
	}

	/// <summary>
	/// Removes the first anchor matching the given point with ==; does nothing if none matches.
	/// </summary>
	void RemoveAnchor(Point _Point)
	{
		Point point = anchors.Find((_Item) =>
		{
			return _Item == _Point;
		});

		if (point != null)
		{
			anchors.Remove(point);
		}
	}

	/// <summary>
	/// On failure the placement is Point.Zero and false is returned. On success the chosen anchor
	/// is the placement and its RectId is set to the new rectangle's id.
	/// </summary>
	public override bool TryPack(int _RectangleWidth, int _RectangleHeight, out Point _Placement)
	{
		int anchor = SelectAnchorRecursive(_RectangleWidth, _RectangleHeight, actualPackingAreaWidth, actualPackingAreaHeight);
		if (anchor == -1)
		{
			_Placement = Point.Zero;
			return false;
		}

		_Placement = anchors[anchor];

		List<Point> rectAnchors = new List<Point>();
		{
			// With positive width and height both checks hold, since the placement is this anchor,
			// so the used anchor is removed.
			bool rightAnchorFits = _Placement.X + _RectangleWidth > anchors[anchor].X;
			bool bottomAnchorFits = _Placement.Y + _RectangleHeight > anchors[anchor].Y;
			if (rightAnchorFits && bottomAnchorFits)
			{
				anchors.RemoveAt(anchor);
			}

			Point rightAnchor = new Point(_Placement.X + _RectangleWidth, _Placement.Y);
			Point bottomAnchor = new Point(_Placement.X, _Placement.Y + _RectangleHeight);

			// Drop anchors already at the new corners so the inserts below add no duplicates.
			anchors.RemoveAll((_Point) =>
			{
				return ((_Point.X == rightAnchor.X) && (_Point.Y == rightAnchor.Y)) ||
					   ((_Point.X == bottomAnchor.X) && (_Point.Y == bottomAnchor.Y));
			});

			// The created corners are stored on the rectangle so RemoveRect can withdraw them
			// later.
			rectAnchors.Add(InsertAnchor(rightAnchor));
			rectAnchors.Add(InsertAnchor(bottomAnchor));
		}

		Rectangle packedRect = new Rectangle(_Placement.X, _Placement.Y, _RectangleWidth, _RectangleHeight)
			{Id = ++m_IdCounter, Anchors = rectAnchors};
		PlaceRect(packedRect);

		_Placement.RectId = packedRect.Id;
		return true;
	}

	/// <summary>
	/// The list and the cluster must stay in step for GetRectangle and IsFree to agree.
	/// </summary>
	void PlaceRect(Rectangle _Rect)
	{
		packedRectangles.Add(_Rect);

		m_Cluster.PutRect(_Rect);
	}

	void OptimizePlacement(ref Point _Placement, int _RectangleWidth, int _RectangleHeight)
	{
		Rectangle rect = new Rectangle(_Placement.X, _Placement.Y, _RectangleWidth, _RectangleHeight);

		int leftX = _Placement.X;
		int improveStep = rect.X;
		while (leftX > 0)
		{
			rect.X = leftX - improveStep;
			rect.Width = _RectangleWidth + improveStep;

			if (IsFree(ref rect, PackingAreaWidth, PackingAreaHeight))
			{
				leftX = rect.X;
			}
			else
			{
				if (improveStep == 1)
				{
					break;
				}
				improveStep = Mathf.Max(improveStep / 2, 1);
			}
		}

		rect.X = _Placement.X;
		rect.Width = _RectangleWidth;

		int topY = _Placement.Y;
		improveStep = rect.Y;
		while (topY > 0)
		{
			rect.Y = topY - improveStep;
			rect.Height = _RectangleHeight + improveStep;

			if (IsFree(ref rect, PackingAreaWidth, PackingAreaHeight))
			{
				topY = rect.Y;
			}
			else
			{
				if (improveStep == 1)
				{
					break;
				}
				improveStep = Mathf.Max(improveStep / 2, 1);
			}
		}

		if (_Placement.X - leftX > _Placement.Y - topY)
		{
			_Placement.X = leftX;
		}
		else
		{
			_Placement.Y = topY;
		}
	}

	/// <summary>
	/// Tries the tested area, then grows it by doubling, height first when it is the shorter side
	/// or width is at full size, capping each side at the packing area; returns -1 once both sides
	/// are full and nothing fits. The first area that fits becomes the working area. Example, 3x2
	/// rectangle in an 8x8 area from 1x1: 1x1 fails, equal sides grow width to 2x1, then height to
	/// 2x2, then width to 4x2, where (0,0) fits.
	/// </summary>
	int SelectAnchorRecursive(int _RectangleWidth, int _RectangleHeight, int _TestedPackingAreaWidth, int _TestedPackingAreaHeight)
	{
		int anchor = FindFirstFreeAnchor(_RectangleWidth, _RectangleHeight, _TestedPackingAreaWidth, _TestedPackingAreaHeight);
		if (anchor != -1)
		{
			actualPackingAreaWidth = _TestedPackingAreaWidth;
			actualPackingAreaHeight = _TestedPackingAreaHeight;
			return anchor;
		}

		bool possibleToGrowWidth = _TestedPackingAreaWidth < PackingAreaWidth;
		bool possibleToGrowHeight = _TestedPackingAreaHeight < PackingAreaHeight;

		bool packingAreaHeightIsSmaller = !possibleToGrowWidth || (_TestedPackingAreaHeight < _TestedPackingAreaWidth);

		if (possibleToGrowHeight && packingAreaHeightIsSmaller)
		{
			return SelectAnchorRecursive(_RectangleWidth, _RectangleHeight, _TestedPackingAreaWidth, System.Math.Min(_TestedPackingAreaHeight * 2, PackingAreaHeight));
		}

		if (possibleToGrowWidth)
		{
			return SelectAnchorRecursive(_RectangleWidth, _RectangleHeight, System.Math.Min(_TestedPackingAreaWidth * 2, PackingAreaWidth), _TestedPackingAreaHeight);
		}

		return -1;
	}

	/// <summary>
	/// Scans from the end of the list, so anchors with the largest X+Y are tried first; returns the
	/// index of the first one where the rectangle is free, or -1.
	/// </summary>
	int FindFirstFreeAnchor(int _RectangleWidth, int _RectangleHeight, int _TestedPackingAreaWidth, int _TestedPackingAreaHeight)
	{
		Rectangle tmpRect = new Rectangle(0, 0, _RectangleWidth, _RectangleHeight);

		for (int i = anchors.Count - 1; i >= 0; i--)
		{
			tmpRect.X = anchors[i].X;
			tmpRect.Y = anchors[i].Y;
			
			if (IsFree(ref tmpRect, _TestedPackingAreaWidth, _TestedPackingAreaHeight))
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Free means lying wholly inside the tested area, starting at or after the origin, with the
	/// cluster reporting no overlap.
	/// </summary>
	bool IsFree(ref Rectangle _Rectangle, int _TestedPackingAreaWidth, int _TestedPackingAreaHeight)
	{
		bool rectIsOutOfUsingArea = (_Rectangle.X < 0) || (_Rectangle.Y < 0) ||
									(_Rectangle.Right > _TestedPackingAreaWidth) ||
		                            (_Rectangle.Bottom > _TestedPackingAreaHeight);
		if (rectIsOutOfUsingArea)
		{
			return false;
		}

		return !m_Cluster.Intersects(_Rectangle);
	}

	/// <summary>
	/// Binary search keeps the list ordered by X+Y; a negative result is the complement of the
	/// insertion index. Returns the same point so callers can record it.
	/// </summary>
	Point InsertAnchor(Point _Anchor)
	{
		int index = anchors.BinarySearch(_Anchor, AnchorRankComparer.Default);
		if (index < 0)
		{
			index = ~index;
		}

		anchors.Insert(index, _Anchor);

		return _Anchor;
	}

	/// <summary>
	/// Orders points by X+Y only, so points on one diagonal, such as (2,3) and (4,1), compare equal
	/// and keep no fixed order.
	/// </summary>
	class AnchorRankComparer : IComparer<Point>
	{
		public static AnchorRankComparer Default = new AnchorRankComparer();

		public int Compare(Point left, Point right)
		{
			return (left.X + left.Y) - (right.X + right.Y);
		}
	}

	/// <summary>
	/// Quadtree-like index: each node keeps every rectangle touching its bounds and, while wider
	/// than MINIMUM_CLUSTER, four child quadrants. For a 1024-wide area nodes are 1024, 512 and 256
	/// wide, the last being leaves.
	/// </summary>
	class RectCluster
	{
		const int MINIMUM_CLUSTER = 256;

		Rectangle Bounding;
		public List<Rectangle> Rectangles = new List<Rectangle>();
		public List<RectCluster> Subclusters = new List<RectCluster>();

		public RectCluster(Rectangle _Bounding)
		{
			Bounding = _Bounding;

			if (Bounding.Width > MINIMUM_CLUSTER)
			{
				Subclusters = PopulateClusters(Bounding);
			}
		}

		List<RectCluster> PopulateClusters(Rectangle _Bounding)
		{
			List<RectCluster> subclusters = new List<RectCluster>();
			foreach (var b in Divide4(_Bounding))
			{
				subclusters.Add(new RectCluster(b));
			}

			return subclusters;
		}

		/// <summary>
		/// Draws this node's bounds divided by _Scale, a grey 0.05 lighter per depth, then descends
		/// through the second child at each level.
		/// </summary>
		public void DrawGizmo(Vector2 _Pos, float _Scale, Texture2D _Tex, int _I)
		{
			Rect rect = new Rect(_Pos.x + Bounding.X / _Scale, _Pos.y + Bounding.Y / _Scale, Bounding.Width / _Scale, Bounding.Height / _Scale);

			float col = 0.05f * _I++;
			GUI.color = new Color(col, col, col, 1);
			GUI.DrawTexture(rect, _Tex, ScaleMode.StretchToFill);
			GUI.color = Color.white;

			if (Subclusters.Count > 0)
			{
				Subclusters[1].DrawGizmo(_Pos, _Scale, _Tex, _I);
			}
		}

		/// <summary>
		/// Skips nodes that are empty or do not touch the query. Leaves, and nodes holding fewer
		/// rectangles than children, scan their own list; otherwise the query goes to the children,
		/// which hold each of this node's rectangles that touches their quadrant.
		/// </summary>
		public bool Intersects(Rectangle _Rect)
		{
			if (Rectangles.Count == 0 || !Bounding.Intersects(_Rect))
			{
				return false;
			}

			if (Subclusters.Count == 0 || Rectangles.Count < Subclusters.Count)
			{
				return IntersectsOwnRects(_Rect);
			}

			foreach (var a in Subclusters)
			{
				if (a.Intersects(_Rect))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Collects rectangles from leaves whose bounds touch the query; a query wider or taller
		/// than this node gets this node's own list back, not a copy.
		/// </summary>
		public List<Rectangle> GetPossibleRects(Rectangle _Rect)
		{
			List<Rectangle> rectangles = new List<Rectangle>();

			if (_Rect.Width > Bounding.Width || _Rect.Height > Bounding.Height)
			{
				return Rectangles;
			}

			if (Subclusters.Count > 0)
			{
				foreach (var cluster in Subclusters)
				{
					rectangles.AddRange(cluster.GetPossibleRects(_Rect));
				}
			}
			else if (Bounding.Intersects(_Rect))
			{
				rectangles.AddRange(Rectangles);
			}

			return rectangles;
		}

		/// <summary>
		/// A rectangle is stored at every level whose bounds it touches, so it can sit in several
		/// leaves.
		/// </summary>
		public void PutRect(Rectangle _Rect)
		{
			if (Bounding.Intersects(_Rect))
			{
				Rectangles.Add(_Rect);

				if (Subclusters.Count > 0)
				{
					foreach (var cluster in Subclusters)
					{
						cluster.PutRect(_Rect);
					}
				}
			}
		}

		/// <summary>
		/// Removes from every node without checking bounds; nodes not holding the rectangle are
		/// unchanged.
		/// </summary>
		public void RemoveRect(Rectangle _Rect)
		{
			if (Subclusters.Count > 0)
			{
				foreach (var cluster in Subclusters)
				{
					cluster.RemoveRect(_Rect);
				}
			}

			Rectangles.Remove(_Rect);
		}

		bool IntersectsOwnRects(Rectangle _Rect)
		{
			foreach (var rect in Rectangles)
			{
				if (rect.Intersects(_Rect))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Splits into four quadrants of integer half size: top-left, top-right, bottom-left,
		/// bottom-right.
		/// </summary>
		static List<Rectangle> Divide4(Rectangle _Bounding)
		{
			List<Rectangle> divided = new List<Rectangle>();

			int halfW = (_Bounding.Width / 2);
			int halfH = (_Bounding.Height / 2);

			divided.Add(new Rectangle(_Bounding.X, _Bounding.Y, halfW, halfH));
			divided.Add(new Rectangle(_Bounding.X + _Bounding.Width / 2, _Bounding.Y, halfW, halfH));
			divided.Add(new Rectangle(_Bounding.X, _Bounding.Y + _Bounding.Height / 2, halfW, halfH));
			divided.Add(new Rectangle(_Bounding.X + _Bounding.Width / 2, _Bounding.Y + _Bounding.Height / 2, halfW, halfH));

			return divided;
		}
	}
}
