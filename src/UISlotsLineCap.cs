/*
 * Draws a text label over a background sprite, anchored at a point. The image and the text always
 * share one rect, which is recomputed at creation and whenever Text changes. The rect is at least
 * as wide as the style's sprite, widened to fit the text, and as tall as the sprite. It is centred
 * vertically on the node and shifted horizontally by the alignment pivot. Changing Style restyles
 * both children but does not resize them.
 */
using UnityEngine;

public class UISlotsLineCap : UINode
{
	//-----------------------------------------------------

	private HorizontalAlignment m_Alignment;
	private string m_Text;
	private UIStyle m_Style;
	private UIImage m_Background;
	private UIText m_Label;

	//-----------------------------------------------------

	public static UISlotsLineCap Create(UINode _Group, string _ID, Vector2 _Position, HorizontalAlignment _Alignment, string _Text, UIStyle _Style)
	{
		UISlotsLineCap instance = UITools.CreateObject<UISlotsLineCap>(_Group, _ID);
		instance.Create(_Position, _Alignment, _Text, _Style);

		return instance;
	}

	//-----------------------------------------------------

	public string Text
	{
		get	{ return m_Text; }
		set
		{
			// Setting the same text again skips both the label update and Resize.
			if (value == m_Text)
			{
				return;
			}

			m_Text = value;

			if (m_Label.IsNotNULL())
			{
				m_Label.Text = m_Text;
			}

			Resize();
		}
	}

	public UIStyle Style
	{
		get	{ return m_Style; }
		set
		{
			if (value == m_Style)
			{
				return;
			}

			m_Style = value;

			if (m_Background.IsNotNULL())
			{
				m_Background.ImageStyle = m_Style;
			}

			if (m_Label.IsNotNULL())
			{
				m_Label.TextStyle = m_Style;
			}
		}
	}
	
	public Color BackgroundColor
	{
		get	{ return m_Background.Color; }
		set	{ m_Background.Color = value; }
	}
	
	public Color TextColor
	{
		get	{ return m_Label.Color; }
		set	{ m_Label.Color = value; }
	}

	//-----------------------------------------------------

	private void Create(Vector2 _Position, HorizontalAlignment _Alignment, string _Text, UIStyle _Style)
	{
		Create(new Rect(_Position, Vector2.zero));

		m_Alignment = _Alignment;
		m_Text = _Text;
		m_Style = _Style;

		m_Background = UIImage.Create(this, "background", RectInLCS, m_Style, false);
		m_Label = UIText.Create(this, "label", RectInLCS, m_Text, m_Style, false);

		Resize();
	}

	private void Resize()
	{
		// Without a real style there is no sprite size to measure, so the children keep their
		// current rects.
		if (UIStyle.IsNullOrNone(m_Style))
		{
			return;
		}

		float width = Mathf.Max(m_Style.SpriteSize.width, m_Style.CalcScreenWidth(m_Text));
		float height = m_Style.SpriteSize.height;

		// For example, width 120, height 40 and right alignment (pivot 1) give x -120..0 and y
		// -20..20, so the cap ends at the node's position.
		Rect rect = new Rect(-width * GetPivot(), -height / 2f, width, height);

		if (m_Background.IsNotNULL())
		{
			m_Background.Rect = rect;
		}

		if (m_Label.IsNotNULL())
		{
			m_Label.Rect = rect;
		}
	}

	private float GetPivot()
	{
		switch (m_Alignment)
		{
			case HorizontalAlignment.Left:
				return 0f;
			case HorizontalAlignment.Center:
				return 0.5f;
			case HorizontalAlignment.Right:
				return 1f;
			default:
				// Any other alignment falls back to left-anchored.
				return 0f;
		}
	}
}
