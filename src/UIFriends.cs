using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Friends window: the friend list, the player search and the invite pages as tabs. A player
/// handed in is searched for on the search page, or selected on the friends page.
/// </summary>
public class UIFriends : UINode
{
	public enum PageType
	{
		Friends,
		Search,
		Invite,
		Invite_FB
	}

	private UITabbedWindow m_Window;
	private Action m_CloseAction;
	private PlayerInfo m_Player;
	private UIPlayersList m_FriendsList;

	public static UIFriends Create(UINode _Parent, string _ID, Rect _Rect, PageType _PageType, Action _CloseAction, PlayerInfo _Player = null, bool _Preload = false)
	{
		UIFriends window = UITools.CreateObject<UIFriends>(_Parent, _ID);
		window.Create(_Rect, _PageType, _CloseAction, _Player, _Preload);
		return window;
	}

	public void Create(Rect _Rect, PageType _PageType, Action _CloseAction, PlayerInfo _Player, bool _Preload)
	{
		Create(_Rect);
		m_CloseAction = _CloseAction;
		m_Player = _Player;

		m_Window = UITabbedWindow.Create(this, "tabbed_window", RectInLCS, _PageType, GetPages(_PageType).ToArray(), CreatePage, UITabbedWindow.ViewMode.WINDOW, _Preload, () =>
		{
			if (m_CloseAction != null)
				m_CloseAction();
		});
	}

	/// <summary>
	/// The social invite page replaces the plain one where the invite service is supported; a
	/// page asked for by type is always offered.
	/// </summary>
	public static List<PageType> GetPageTypes(PageType _Start, bool _SocialInvites)
	{
		List<PageType> types = new List<PageType> { PageType.Friends, PageType.Search };
		types.Add(_SocialInvites ? PageType.Invite_FB : PageType.Invite);
		if (!types.Contains(_Start))
			types.Add(_Start);
		return types;
	}

	private List<UITabbedWindow.DialogPage> GetPages(PageType _Start)
	{
		List<UITabbedWindow.DialogPage> pages = new List<UITabbedWindow.DialogPage>();
		foreach (PageType type in GetPageTypes(_Start, InviteManager.IsSupport))
		{
			switch (type)
			{
			case PageType.Friends:
				pages.Add(new UITabbedWindow.DialogPage { Type = type, Title = Language.Get("FRIENDS_PAGE_FRIENDS"), GetCount = () => FriendManager.instance.Friends.Count });
				break;
			case PageType.Search:
				pages.Add(new UITabbedWindow.DialogPage { Type = type, Title = Language.Get("FRIENDS_PAGE_SEARCH") });
				break;
			default:
				pages.Add(new UITabbedWindow.DialogPage { Type = type, Title = Language.Get("FRIENDS_PAGE_INVITE") });
				break;
			}
		}
		return pages;
	}

	public void Open(PageType _Page, PlayerInfo _Player, bool _Immediate)
	{
		if (m_Window.IsNotNULL())
		{
			// The player must be set before switching, as page creation reads it.
			m_Player = _Player;
			m_Window.SwitchToPage(_Page, _Immediate);
		}
	}

	protected override void DoEnable()
	{
		base.DoEnable();
		FriendManager.OnUpdateList += UpdateFriends;
		UpdateFriends();
	}

	protected override void DoDisable()
	{
		base.DoDisable();
		FriendManager.OnUpdateList -= UpdateFriends;
	}

	/// <summary>
	/// The friends page follows the friend list: added and removed buddies come and go.
	/// </summary>
	private void UpdateFriends()
	{
		if (m_FriendsList.IsNotNULL())
			m_FriendsList.SearchAgainUsingLastQuery(false);
	}

	/// <summary>
	/// A tapped player opens the player's profile, whose actions add or remove the buddy; each
	/// tap opens it again.
	/// </summary>
	private class ProfileSelector : UIObjectsList.ISelector
	{
		public void SelectItem(UIObjectsListItem _View, object _Item)
		{
			UIDialogProfile.Instantiate(null, (PlayerInfo)_Item);
		}

		public void DisplayView(UIObjectsListItem _View, object _Item)
		{
		}

		public void UpdateItems(System.Collections.ArrayList _Items, bool _Reset)
		{
		}
	}

	private UINode CreatePage(UINode _Node, Rect _Rect, Enum _Page)
	{
		// The player applies once, to the page built next.
		PlayerInfo player = m_Player;
		m_Player = null;

		if (_Page.Equals(PageType.Friends))
		{
			UIPlayersList list = m_FriendsList = UIPlayersList.Create(_Node, "page_friends", _Rect, UIPlayersList.FindFriends, UIPlayersList.CreateView, new ProfileSelector());
			list.SearchManual(string.Empty);
			if (player != null)
				list.SelectItem(_Item => _Item is PlayerInfo && ((PlayerInfo)_Item).ID == player.ID);
			return list;
		}
		if (_Page.Equals(PageType.Search))
		{
			// The query field sits above the found players and searches as it is typed.
			UINode page = UINode.Create(_Node, "page_search", _Rect);
			UIPlayersList list = UIPlayersList.Create(page, "players", page.RectInLCS, UIPlayersList.FindUsers, UIPlayersList.CreateView, new ProfileSelector());
			Rect pageRect = page.RectInLCS;
			UIDefaultFinderView.Create(page, "finder", new Rect(pageRect.x, pageRect.y, pageRect.width, 96f), list).ToggleSearchPanel(true);
			if (player != null && !string.IsNullOrEmpty(player.Nick))
				list.SearchManual(player.Nick, true);
			return page;
		}
		if (_Page.Equals(PageType.Invite))
			return UIFriendsInvite.Create(_Node, "page_invite", _Rect);
		if (_Page.Equals(PageType.Invite_FB))
			return UIGetSocialFriendsView.Create(_Node, "page_invite_social", _Rect, () =>
			{
				if (m_CloseAction != null)
					m_CloseAction();
			});
		return null;
	}
}
