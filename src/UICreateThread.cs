using System;
using UnityEngine;

/// <summary>
/// Starting a conversation: the player's friends in a list; choosing one closes the dialog and
/// hands the friend on, so the caller opens (or creates) the thread with them.
/// </summary>
public class UICreateThread : UINode
{
	#region Constants
	private const float TITLE_HEIGHT = 56f;
	private const float PADDING = 16f;
	#endregion

	#region Fields
	private Action<PlayerInfo> m_Action;
	private Action m_Close;
	private UIPlayersList m_Friends;
	#endregion

	#region Properties
	public static string ID { get { return "UICreateThread"; } }

	public UIPlayersList Friends
	{
		get { return m_Friends; }
	}
	#endregion

	#region Static methods
	public static UICreateThread Create(UINode _Group, string _ID, Rect _Rect, Action<PlayerInfo> _Action, Action _Close)
	{
		var view = CreateObject<UICreateThread>(_Group, _ID);
		view.Create(_Rect, _Action, _Close);
		return view;
	}
	#endregion

	#region Public methods
	/// <summary>
	/// Closes the dialog, then hands the chosen player on.
	/// </summary>
	public void Select(PlayerInfo _Player)
	{
		if (_Player == null)
			return;

		if (m_Close != null)
			m_Close();
		if (m_Action != null)
			m_Action(_Player);
	}
	#endregion

	#region Private methods
	private void Create(Rect _Rect, Action<PlayerInfo> _Action, Action _Close)
	{
		base.Create(_Rect);

		m_Action = _Action;
		m_Close = _Close;

		Rect area = RectInLCS;
		UIText.Create(this, "title", new Rect(PADDING, 0f, area.width - 2f * PADDING, TITLE_HEIGHT), Language.Get("MESSAGES_NEW_DIALOG", false, "New message").ToUpperInvariant(), UIRender.GetStyle("dialog_title"));

		m_Friends = UIPlayersList.Create(this, "friends", new Rect(PADDING, TITLE_HEIGHT, area.width - 2f * PADDING, area.height - TITLE_HEIGHT - PADDING),
			UIPlayersList.FindFriends, UIPlayersList.CreateView, new UIObjectsList.SingleSelector(false, _Item => Select(_Item as PlayerInfo)));
		m_Friends.SearchManual(string.Empty);
	}
	#endregion
}
