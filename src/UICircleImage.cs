using UnityEngine;

/// <summary>
/// An image cut to the circle inscribed in its rect, with a ring drawn round it in the outline
/// colour (white by default). The ring is a child image, so it follows the image's rect.
/// </summary>
public class UICircleImage : UIImage
{
	#region Constants
	/// <summary>
	/// Width of the ring as a part of the image's smaller side.
	/// </summary>
	public const float OUTLINE_WIDTH = 0.04f;
	#endregion

	#region Fields
	private UIImage m_Outline;
	private Color m_OutlineColor = Color.white;
	#endregion

	#region Properties
	public Color OutlineColor
	{
		get { return m_OutlineColor; }
		set
		{
			m_OutlineColor = value;
			if (m_Outline.IsNotNULL())
			{
				m_Outline.Color = value;
			}
		}
	}

	/// <summary>
	/// The circle the image is cut to, in the node's own coordinates.
	/// </summary>
	public Rect Circle
	{
		get
		{
			Rect area = RectInLCS;
			float size = Mathf.Min(area.width, area.height);
			return new Rect(area.center.x - 0.5f * size, area.center.y - 0.5f * size, size, size);
		}
	}
	#endregion

	#region Static methods
	public static UICircleImage Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, bool _AlwaysOnScreen = true)
	{
		var image = UITools.CreateObject<UICircleImage>(_Group, _ID);
		image.Create(_Rect, UIStyleStateType.Normal, false, _Style, _AlwaysOnScreen, false);
		return image;
	}

	/// <summary>
	/// True when a point of the node's own coordinates lies inside the circle.
	/// </summary>
	public bool Contains(Vector2 _Point)
	{
		Rect circle = Circle;
		float radius = 0.5f * circle.width;
		return (_Point - circle.center).sqrMagnitude <= radius * radius;
	}
	#endregion

	#region Protected methods
	protected override void Create(Rect _Rect, UIStyleStateType _StyleState, bool _IsFrame, UIStyle _Style, bool _AlwaysOnScreen = true, bool _SkinnedMesh = false)
	{
		base.Create(_Rect, _StyleState, _IsFrame, _Style, _AlwaysOnScreen, _SkinnedMesh);

		// The image is clipped to its own rect and drawn round through the circle mask style.
		EnableAttribute(UIAttributeMask.ID, true);

		Rect circle = Circle;
		float ring = OUTLINE_WIDTH * circle.width;
		m_Outline = UIImage.Create(this, "outline", new Rect(circle.x - ring, circle.y - ring, circle.width + 2f * ring, circle.height + 2f * ring), UIRender.GetStyle("circle_image_outline"));
		m_Outline.IgnoreEvents = true;
		m_Outline.Color = m_OutlineColor;
	}

	protected override void UpdateSizes(Rect _Prev, Rect _New)
	{
		base.UpdateSizes(_Prev, _New);

		if (m_Outline.IsNotNULL())
		{
			Rect circle = Circle;
			float ring = OUTLINE_WIDTH * circle.width;
			m_Outline.Rect = new Rect(circle.x - ring, circle.y - ring, circle.width + 2f * ring, circle.height + 2f * ring);
		}
	}
	#endregion
}
