using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Social friends to invite: a scrolled list of them, each with a toggle, a button that selects
/// as many as the limit allows (all without a limit) and an invite button that hands the selected
/// friends on. A friend can't be selected past the limit; the invite button is off while nobody is
/// selected.
/// </summary>
public class UIFriendListInvite : UINode
{
	#region Constants
	private const float ROW_HEIGHT = 72f;
	private const float BUTTON_HEIGHT = 62f;
	private const float PADDING = 16f;
	#endregion

	#region Fields
	private List<SocialFriend> m_Friends;
	private readonly List<SocialFriend> m_Selected = new List<SocialFriend>();
	private readonly Dictionary<SocialFriend, UIToggle> m_Toggles = new Dictionary<SocialFriend, UIToggle>();
	private Action<List<SocialFriend>> m_Invite;
	private int? m_Limit;
	private UIButton m_InviteButton;
	private UIText m_Counter;
	#endregion

	#region Properties
	public List<SocialFriend> Selected
	{
		get { return m_Selected; }
	}
	#endregion

	#region Static methods
	public static UIFriendListInvite Create(UINode _Group, string _ID, Rect _Rect, List<SocialFriend> _Friends, Action<List<SocialFriend>> _Invite, int? _Limit)
	{
		var view = CreateObject<UIFriendListInvite>(_Group, _ID);
		view.Create(_Rect, _Friends, _Invite, _Limit);
		return view;
	}
	#endregion

	#region Public methods
	/// <summary>
	/// Selects or drops a friend; selecting past the limit is refused. Returns whether the friend
	/// is selected afterwards.
	/// </summary>
	public bool SetSelected(SocialFriend _Friend, bool _Selected)
	{
		if (_Selected && !m_Selected.Contains(_Friend))
		{
			if (m_Limit.HasValue && m_Selected.Count >= m_Limit.Value)
			{
				Refresh();
				return false;
			}
			m_Selected.Add(_Friend);
		}
		else if (!_Selected)
		{
			m_Selected.Remove(_Friend);
		}

		Refresh();
		return m_Selected.Contains(_Friend);
	}

	/// <summary>
	/// Selects friends in list order up to the limit.
	/// </summary>
	public void SelectAll()
	{
		foreach (SocialFriend friend in m_Friends)
		{
			if (m_Limit.HasValue && m_Selected.Count >= m_Limit.Value)
				break;
			if (!m_Selected.Contains(friend))
				m_Selected.Add(friend);
		}
		Refresh();
	}

	/// <summary>
	/// Hands the selected friends on; nothing happens with nobody selected.
	/// </summary>
	public void Invite()
	{
		if (m_Selected.Count == 0)
			return;

		StatisticManager.LogUIButtonClick("friend_list_invite");
		if (m_Invite != null)
			m_Invite(new List<SocialFriend>(m_Selected));
	}
	#endregion

	#region Private methods
	private void Create(Rect _Rect, List<SocialFriend> _Friends, Action<List<SocialFriend>> _Invite, int? _Limit)
	{
		base.Create(_Rect);

		m_Friends = _Friends ?? new List<SocialFriend>();
		m_Invite = _Invite;
		m_Limit = _Limit;

		Rect area = RectInLCS;
		float listHeight = area.height - BUTTON_HEIGHT - 3f * PADDING;
		UIDraggable list = UIDraggable.Create(this, "friends", new Rect(PADDING, PADDING, area.width - 2f * PADDING, listHeight), Vector2.up, UIDraggable.DraggableBehavior.None);
		list.EnableAttribute(UIAttributeClipping.ID, true);

		float y = 0f;
		foreach (SocialFriend friend in m_Friends)
		{
			SocialFriend rowFriend = friend;
			UINode row = UINode.Create(list.Movable, "friend_" + friend.ID, new Rect(0f, y, list.RectInLCS.width, ROW_HEIGHT));
			// A friend without a picture gets the default avatar.
			UIStyle picture = string.IsNullOrEmpty(friend.PictureUrl) ? UIRender.GetStyle("default_avatar") : AtlasManager.instance.PrefetchGenericImage(friend.PictureUrl);
			UIWebImage.Create(row, "avatar", new Rect(4f, 4f, ROW_HEIGHT - 8f, ROW_HEIGHT - 8f), picture, false);
			UIText.Create(row, "name", new Rect(ROW_HEIGHT + 8f, 0f, row.RectInLCS.width - 2f * ROW_HEIGHT - 8f, ROW_HEIGHT), friend.FullName, UIRender.GetStyle("friends_invite_name"));

			UIToggle toggle = null;
			toggle = UIToggle.Create(row, "toggle", new Rect(row.RectInLCS.width - ROW_HEIGHT, 0f, ROW_HEIGHT, ROW_HEIGHT), false, string.Empty, UIRender.GetStyle("support_checkbox"), _On =>
			{
				SetSelected(rowFriend, _On);
			});
			m_Toggles[friend] = toggle;
			y += ROW_HEIGHT;
		}
		list.Movable.RectInLCS = new Rect(0f, 0f, list.RectInLCS.width, y);

		float buttonsY = area.height - PADDING - BUTTON_HEIGHT;
		float buttonWidth = 0.5f * (area.width - 3f * PADDING);
		UIButton.Create(this, "select_all", new Rect(PADDING, buttonsY, buttonWidth, BUTTON_HEIGHT), Language.Get("FRIENDS_INVITE_SELECT_ALL", false, "Select all").ToUpperInvariant(), UIContentButton.ButtonType.Neutral.ToStyle(), SelectAll);
		m_InviteButton = UIButton.Create(this, "invite", new Rect(2f * PADDING + buttonWidth, buttonsY, buttonWidth, BUTTON_HEIGHT), Language.Get("FRIENDS_INVITE_BUTTON", false, "Invite").ToUpperInvariant(), UIContentButton.ButtonType.Positive.ToStyle(), Invite);
		m_Counter = UIText.Create(this, "counter", new Rect(PADDING, buttonsY - PADDING - 24f, area.width - 2f * PADDING, 24f), string.Empty, UIRender.GetStyle("friends_invite_counter"));

		Refresh();
	}

	private void Refresh()
	{
		foreach (var pair in m_Toggles)
		{
			if (pair.Value.IsNotNULL())
				pair.Value.Toggled = m_Selected.Contains(pair.Key);
		}

		if (m_InviteButton.IsNotNULL())
			m_InviteButton.State = m_Selected.Count > 0 ? UIStyleStateType.Normal : UIStyleStateType.Disabled;

		if (m_Counter.IsNotNULL())
			m_Counter.Text = m_Limit.HasValue ? string.Format("{0} / {1}", m_Selected.Count, m_Limit.Value) : m_Selected.Count.ToString();
	}
	#endregion
}
