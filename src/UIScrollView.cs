using System;
using UnityEngine;

/// <summary>
/// A scroll bar for a draggable: along its axis, the thumb's length is the visible share of the
/// draggable's content and its place follows the content's scroll. It lies along the right edge
/// (vertical) or the bottom edge (horizontal) of its rect, moved by the given offset, and hides
/// while the content fits.
/// </summary>
public class UIScrollView : UINode
{
	public enum Oreintation
	{
		Horizontal,
		Vertical
	}

	private const float THICKNESS = 4f;
	private const float MIN_THUMB = 16f;

	private UIDraggable m_Draggable;
	private Vector2 m_Offset;
	private Oreintation m_Orientation;
	private UIImage m_Thumb;

	public static UIScrollView Create(UINode _Group, string _ID, Rect _Rect, UIDraggable _Draggable, Oreintation _Orientation)
	{
		return Create(_Group, _ID, _Rect, _Draggable, Vector2.zero, _Orientation);
	}

	public static UIScrollView Create(UINode _Group, string _ID, Rect _Rect, UIDraggable _Draggable, Vector2 _Offset, Oreintation _Orientation)
	{
		UIScrollView view = UITools.CreateObject<UIScrollView>(_Group, _ID);
		view.Create(_Rect, _Draggable, _Offset, _Orientation);
		return view;
	}

	private void Create(Rect _Rect, UIDraggable _Draggable, Vector2 _Offset, Oreintation _Orientation)
	{
		Create(_Rect);
		m_Draggable = _Draggable;
		m_Offset = _Offset;
		m_Orientation = _Orientation;
		IgnoreEvents = true;

		m_Thumb = UIImage.Create(this, "thumb", new Rect(0f, 0f, THICKNESS, THICKNESS), UIRender.GetStyle(_Orientation == Oreintation.Vertical ? "scroll_view_thumb_vertical" : "scroll_view_thumb_horizontal"), false);
		UpdateThumb();
	}

	private void LateUpdate()
	{
		UpdateThumb();
	}

	private void UpdateThumb()
	{
		if (m_Thumb.IsNULL())
		{
			return;
		}

		UINode content = m_Draggable.IsNotNULL() ? m_Draggable.Movable : null;
		if (content.IsNULL())
		{
			m_Thumb.gameObject.SetActive(false);
			return;
		}

		bool vertical = m_Orientation == Oreintation.Vertical;
		Rect view = m_Draggable.RectInLCS;
		Rect rect = content.Rect;
		float viewLength = vertical ? view.height : view.width;
		float contentLength = vertical ? rect.height : rect.width;

		if (contentLength <= viewLength + 1f || viewLength <= 0f)
		{
			m_Thumb.gameObject.SetActive(false);
			return;
		}
		m_Thumb.gameObject.SetActive(true);

		Rect area = RectInLCS;
		float trackLength = vertical ? area.height : area.width;
		float thumbLength = Mathf.Max(MIN_THUMB, trackLength * viewLength / contentLength);

		// How far the content has scrolled past the view's start, 0 at the start and 1 at the end.
		float scrolled = vertical ? view.yMin - rect.yMin : view.xMin - rect.xMin;
		float phase = Mathf.Clamp01(scrolled / (contentLength - viewLength));
		float position = (trackLength - thumbLength) * phase;

		m_Thumb.Rect = vertical
			? new Rect(area.xMax - THICKNESS + m_Offset.x, area.yMin + position + m_Offset.y, THICKNESS, thumbLength)
			: new Rect(area.xMin + position + m_Offset.x, area.yMax - THICKNESS + m_Offset.y, thumbLength, THICKNESS);
	}
}
