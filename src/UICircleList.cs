using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Movable content of a UIDraggable that wraps round, so it scrolls endlessly either way: a child
/// whose centre gets farther from the view's centre than OffsetWhenHideNext of the list's span is
/// carried by one span to the other end. The list's rect then follows its children, so the
/// draggable's bounds keep covering them. The list runs along its longer axis.
/// </summary>
public class UICircleList : UINode
{
	private float m_OffsetWhenHideNext = 0.5f;

	public static UICircleList Create(UINode _Group, string _ID, Rect _Rect)
	{
		UICircleList list = UITools.CreateObject<UICircleList>(_Group, _ID);
		list.Create(_Rect);
		return list;
	}

	/// <summary>
	/// Distance from the view's centre, as a fraction of the list's span, past which a child is
	/// carried to the other end. Below one half a carried child would pass the opposite limit at
	/// once, so one half is the least used.
	/// </summary>
	public float OffsetWhenHideNext
	{
		get { return m_OffsetWhenHideNext; }
		set { m_OffsetWhenHideNext = value; }
	}

	private void LateUpdate()
	{
		UINode view = Parent;
		if (view.IsNULL())
		{
			return;
		}

		List<UINode> childs = GetChilds();
		int active = 0;
		foreach (UINode child in childs)
		{
			if (child.IsActiveSelf)
			{
				active++;
			}
		}

		if (active < 2)
		{
			return;
		}

		bool horizontal = RectInLCS.width >= RectInLCS.height;
		float span = horizontal ? RectInLCS.width : RectInLCS.height;
		if (span <= 0f)
		{
			return;
		}

		// The view's centre in the list's own space.
		Vector2 center = view.RectInLCS.center - Offset;
		float limit = span * Mathf.Max(0.5f, m_OffsetWhenHideNext);

		bool moved = false;
		foreach (UINode child in childs)
		{
			if (!child.IsActiveSelf)
			{
				continue;
			}

			Vector2 delta = child.Rect.center - center;
			float distance = horizontal ? delta.x : delta.y;
			float shift = distance < -limit ? span : (distance > limit ? -span : 0f);
			if (shift == 0f)
			{
				continue;
			}

			child.Offset += horizontal ? new Vector2(shift, 0f) : new Vector2(0f, shift);
			moved = true;
		}

		if (moved)
		{
			ApplyBoundChildRectToSelf();
		}
	}
}
