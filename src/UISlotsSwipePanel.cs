using System;
using UnityEngine;

/// <summary>
/// A touch area over the reels: a swipe in its direction calls the swipe action (a spin), a tap
/// that hardly moves calls the tap action (stop). Other moves do nothing. The panel takes only the
/// touches that start on it, and lets the nodes above it take theirs first.
/// </summary>
public class UISlotsSwipePanel : UINode
{
	public enum SwipeType { Up, Down, Left, Right }

	#region -------------------------------------------- Constants

	/// <summary>
	/// The least distance along the swipe's direction that makes a swipe.
	/// </summary>
	public const float MIN_SWIPE_DISTANCE = 40f;

	/// <summary>
	/// The most a tap may move.
	/// </summary>
	public const float MAX_TAP_DISTANCE = 10f;

	#endregion

	#region -------------------------------------------- Fields

	private SwipeType m_SwipeType;
	private Action m_OnSwipe;
	private Action m_OnTap;
	private bool m_Pressed;
	private Vector2 m_StartPosition;

	#endregion

	#region -------------------------------------------- Constructors

	public static UISlotsSwipePanel Create(UINode _Group, string _ID, Rect _Rect, SwipeType _SwipeType, Action _OnSwipe, Action _OnTap)
	{
		UISlotsSwipePanel panel = UITools.CreateObject<UISlotsSwipePanel>(_Group, _ID);
		panel.Create(_Rect);
		panel.m_SwipeType = _SwipeType;
		panel.m_OnSwipe = _OnSwipe;
		panel.m_OnTap = _OnTap;
		return panel;
	}

	#endregion

	#region -------------------------------------------- Properties

	public override UIEventType SupportEvents
	{
		get
		{
			UIEventType events = base.SupportEvents | UIEventType.TouchDown;
			if (m_Pressed)
				events |= UIEventType.TouchUp;
			return events;
		}
	}

	#endregion

	#region -------------------------------------------- Events

	public override void OnProcessEvent(UIEvent _Event)
	{
		base.OnProcessEvent(_Event);

		switch (_Event.Type)
		{
			case UIEventType.TouchDown:
				{
					Vector2 position = _Event.GetLocalPosition(transform);
					if (RectInLCS.Contains(position))
					{
						m_Pressed = true;
						m_StartPosition = position;
						InvalidateSupportEvents();
						SetHotControl();
						UseEvent(_Event);
					}
					break;
				}
			case UIEventType.TouchUp:
				{
					if (!m_Pressed)
						break;
					m_Pressed = false;
					InvalidateSupportEvents();
					if (UIRender.HotControl == UniqueID)
						UIRender.HotControl = 0;

					Action action = GetAction(_Event.GetLocalPosition(transform) - m_StartPosition);
					if (action != null)
					{
						UseEvent(_Event);
						action();
					}
					break;
				}
		}
	}

	/// <summary>
	/// The action a touch that moved by _Delta calls, or null.
	/// </summary>
	public Action GetAction(Vector2 _Delta)
	{
		if (_Delta.magnitude <= MAX_TAP_DISTANCE)
			return m_OnTap;
		return GetSwipeDistance(_Delta) >= MIN_SWIPE_DISTANCE ? m_OnSwipe : null;
	}

	/// <summary>
	/// How far _Delta goes in the swipe's direction, when it goes more that way than across it; y
	/// grows downwards, as in the node's rect.
	/// </summary>
	private float GetSwipeDistance(Vector2 _Delta)
	{
		float along;
		float across;
		switch (m_SwipeType)
		{
			case SwipeType.Up:		along = -_Delta.y; across = _Delta.x; break;
			case SwipeType.Down:	along = _Delta.y; across = _Delta.x; break;
			case SwipeType.Left:	along = -_Delta.x; across = _Delta.y; break;
			default:				along = _Delta.x; across = _Delta.y; break;
		}
		return along > Mathf.Abs(across) ? along : 0f;
	}

	#endregion
}
