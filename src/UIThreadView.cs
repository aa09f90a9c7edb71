/*
 * Builds one conversation row once, at creation: a profile strip for the thread's first contact,
 * which gets its date by calling back into the stored thread, and a square unread badge at the
 * right edge when the thread has unread messages.
 */
using UnityEngine;

/// <summary>
/// A conversation in the messages list: the contact's nick, status and time of the last message,
/// and a badge with the count of unread messages while there are any.
/// </summary>
public class UIThreadView : UIObjectsListItemSelective
{
	#region Constants
	private const float BADGE_SIZE = 36f;
	#endregion

	#region Fields
	private MessageThread m_Thread;
	#endregion

	#region Properties
	public MessageThread Thread
	{
		get { return m_Thread; }
	}
	#endregion

	#region Static methods
	public static UIThreadView Create(UINode _Group, string _ID, Rect _Rect, MessageThread _Thread, string _Background)
	{
		var view = UITools.CreateObject<UIThreadView>(_Group, _ID);
		view.Create(_Rect, _Thread, _Background);
		return view;
	}
	#endregion

	#region Private methods
	private void Create(Rect _Rect, MessageThread _Thread, string _Background)
	{
		Create(_Rect, _Background);

		m_Thread = _Thread;

		PlayerInfo contact = _Thread.FirstContact;
		if (contact != null)
		{
			// The strip stops 10 plus BADGE_SIZE short of the row's right edge, which is the space
			// the badge takes, and is inset 1 at top and bottom.
			UIPlayerProfileLite.Create(this, "profile", new Rect(RectInLCS.x, RectInLCS.y + 1f, RectInLCS.width - 10f - BADGE_SIZE, RectInLCS.height - 2f), contact,
				PlayerInfo.PropertyFlag.Nick | PlayerInfo.PropertyFlag.Status | PlayerInfo.PropertyFlag.LastMessageDate, 0f, () => m_Thread.Date);
		}

		if (_Thread.Unread > 0)
		{
			// The badge is vertically centred: a row of height 80 at y 0 puts its top at 40 minus
			// 18, which is 22.
			Rect badgeRect = new Rect(RectInLCS.xMax - 10f - BADGE_SIZE, RectInLCS.center.y - 0.5f * BADGE_SIZE, BADGE_SIZE, BADGE_SIZE);
			UIImage badge = UIImage.Create(this, "unread_badge", badgeRect, UINotificationUtility.GetBadgeStyle());
			UIText.Create(badge, "unread_count", new Rect(0f, 0f, BADGE_SIZE, BADGE_SIZE), _Thread.Unread.ToString(), UIRender.GetStyle("messages_unread_count"));
		}
	}
	#endregion
}
