using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Network.Packets;

/// <summary> Friend Window representation </summary>
public class UIMenuFriendList : UINode
{
	// Fields ======================================================================= //
	private Rect[] m_FriendRects; // List of cells rects
	private UINode m_TopFriendView; // Winner - the top of the list
	private UINode m_TopFriendProfile; // Winner view
	private System.Action<PlayerInfo> m_SelectTopFriendDelegate; // Click action

	private System.Action<PlayerInfo> m_SelectStrangerDelegate;
	private List<UIMenuFriendListPage> m_Pages = new List<UIMenuFriendListPage>(); // List of page. ALWAYS need minimum one page. Can be empty.
	private UIDraggable m_FriendsView; // slidable page of frineds
	private UIDraggable m_StrangersView; // slidable page of players
	private float m_FriendSize; // Avatar size
	private float[] m_FriendRectsAlpha;
	private int m_FriendsPageWidth;
	private int m_FriendsPageHeight;
	private int m_MoveCount = 0;
	private bool m_NeedsUpdate = false;
	private UIMenuFriendListItem m_Top; // winner
	private UIImage[] m_Blanks;
	private UINode m_BlankGroup;
	private UINode m_ClipGroup;

	// Methods ====================================================================== //
	/// <summary> Export the default Animsition friends window </summary>
	/// <param name="_Group">Parent group</param>
	/// <param name="_ID">Group ID</param>
	/// <param name="_Position">Group position</param>
	/// <param name="_FriendSize">Cell size</param>
	/// <param name="_SelectTopFriendDelegate">OpenUI Profile Action</param>
	/// <param name="_FriendListWidth">Cell in All page width</param>
	/// <param name="_FriendListHeight">Cell in All page height</param>
	/// <returns>Friends list</returns>
	public static UIMenuFriendList Create(UINode _Group, string _ID, Vector2 _Position, float _FriendSize, System.Action<PlayerInfo> _SelectTopFriendDelegate = null, System.Action<PlayerInfo> _SelectStrangerDelegate = null, int _FriendsPageWidth = 3, int _FriendsPageHeight = 2)
	{
		UIMenuFriendList l_List = UITools.CreateObject<UIMenuFriendList>(_Group, _ID);
		l_List.Create(_Position, _FriendSize, _SelectTopFriendDelegate, _SelectStrangerDelegate, _FriendsPageWidth, _FriendsPageHeight);
		return l_List;
	}

	private float LabelOffset { get { return AppConfig.IS_HD ? 20f : 27f; } }

	private float Width { get { return m_FriendSize * m_FriendsPageWidth; } }
	private float Height { get { return m_FriendSize * (m_FriendsPageHeight + 2) + (AppConfig.IS_HD ? 10f : 0) + 27f; } }
	private int FriendsPageCapacity { get { return m_FriendsPageWidth * m_FriendsPageHeight; } } // pate capacity
	private Rect StrangersRect { get { return new Rect(RectInLCS.x, RectInLCS.y + (m_FriendsPageHeight + 1) * m_FriendSize + (AppConfig.IS_HD ? 10f : 0f), m_FriendSize * m_FriendsPageWidth, m_FriendSize); } }

	/// <summary> Create friends list </summary>
	/// <param name="_Position">Friends position</param>
	/// <param name="_FriendSize">Cell size</param>
	/// <param name="_SelectTopFriendDelegate">OpenUI Profile Action</param>
	/// <param name="_FriendsPageWidth">Cell in All page width</param>
	/// <param name="_FriendsPageHeight">Cell in All page height</param>
	public void Create(Vector2 _Position, float _FriendSize, System.Action<PlayerInfo> _SelectTopFriendDelegate, System.Action<PlayerInfo> _SelectStrangerDelegate, int _FriendsPageWidth, int _FriendsPageHeight)
	{
		m_FriendSize = _FriendSize;
		m_FriendsPageWidth = _FriendsPageWidth;
		m_FriendsPageHeight = _FriendsPageHeight;

		base.Create(new Rect(_Position.x, _Position.y, Width, Height));
		m_SelectTopFriendDelegate = _SelectTopFriendDelegate;
		m_SelectStrangerDelegate = _SelectStrangerDelegate;

		// Create Label "Frineds and players"
		UIText.Create(this, "label", new UnityEngine.Rect(RectInLCS.x, RectInLCS.y - (28 - LabelOffset), RectInLCS.width, 25), Language.Get("MAIN_FRIENDS_AND_PLAYERS"), AppConfig.IS_HD ? UIRender.GetStyle("frame_name_label_hd") : UIRender.GetStyle("frame_name_label"));

		// Clipping Group
		m_ClipGroup = UINode.Create(this, "clip", new Rect(RectInLCS.x, RectInLCS.y + LabelOffset, RectInLCS.width, RectInLCS.height), false);
		m_ClipGroup.EnableAttribute(UIAttributeClipping.ID, true);

		UIImage.Create(m_ClipGroup, "frame_main0", new Rect(RectInLCS.x, RectInLCS.y, m_FriendSize, m_FriendSize), UIRender.GetStyle("frame")).Color = new Color(1f, 1f, 1f, 0.8f);
		UIImage.Create(m_ClipGroup, "frame_main1", new Rect(RectInLCS.x + m_FriendSize, RectInLCS.y, m_FriendSize * (m_FriendsPageWidth - 1), m_FriendSize), UIRender.GetStyle("frame")).Color = new Color(1f, 1f, 1f, 1f);

		// Draggable view
		m_FriendsView = UIDraggable.Create(m_ClipGroup, "friends_view", new Rect(RectInLCS.x, RectInLCS.y + m_FriendSize, m_FriendSize * m_FriendsPageWidth, m_FriendSize * m_FriendsPageHeight), new Vector2(1f, 0f), UIDraggable.DraggableBehavior.Auto);

		// create background views of friends list
		m_FriendRectsAlpha = new float[FriendsPageCapacity];
		// A random alpha per cell between 0.25 and 0.65 gives each blank cell its own shade; the
		// values are drawn once and reused for every blank.
		for (int i = 0; i < FriendsPageCapacity; i++)
			m_FriendRectsAlpha[i] = UnityEngine.Random.Range(0.25f, 0.65f);

		UIImage.Create(m_ClipGroup, "strangers_background", StrangersRect, UIRender.GetStyle("frame"), false).Color = new Color(1f, 1f, 1f, 0.5f);

		// create rectangles to load friend into view
		m_FriendRects = new Rect[FriendsPageCapacity]; // rect list
		for (int i = 0; i < m_FriendsPageHeight; i++)
			for (int j = 0; j < m_FriendsPageWidth; j++)
				m_FriendRects[i * m_FriendsPageWidth + j] = new Rect(m_FriendSize * j, m_FriendSize * i, m_FriendSize, m_FriendSize);

		m_BlankGroup = UINode.Create(this, "page_blank", new Rect(0, 0, m_FriendsPageWidth * m_FriendSize, m_FriendsPageHeight * m_FriendSize), false);

		m_Blanks = new UIImage[m_FriendRects.Length]; // list of empty cell imgaes
		for (int i = 0; i < m_FriendRects.Length; i++)
		{
			UIImage l_Blank = UIImage.Create(m_BlankGroup, string.Format("user_profile_frame_{0}", i), m_FriendRects[i], UIRender.GetStyle("frame"));
			l_Blank.Color = new Color(1f, 1f, 1f, m_FriendRectsAlpha[i]);
			m_Blanks[i] = l_Blank;
		}

		m_BlankGroup.gameObject.SetActive(false);
	}

	/// <summary> Update list </summary>
	public void UpdateFriendList()
	{
		if (m_FriendsView.IsNULL() || m_FriendsView.Movable.IsNULL())
			return;

		// Unhooked first and re-added at the end, so DisplayPages is not fired by the view while
		// the pages are rebuilt, and the handler is never added twice.
		m_FriendsView.OnUpdate -= DisplayPages;

		// Changing pages while items are mid-flight would break their target places, so the
		// refresh is deferred and replayed from ChangeWithTop.
		if (m_MoveCount > 0) // don't apply during swaping
		{
			m_NeedsUpdate = true;
			return;
		}
		// Get list of friends
		List<PlayerInfo> l_Add = null; // These people not in list, but are in real friend list.
		List<PlayerInfo> l_Remove = null; // These people are in lists, but they are not in the real one

		// needs remove
		bool l_TopRemove = false; // is winne has removed

		if (HasAnyFriend())
		{
			// Both differences compare by PlayerInfoEqualityComparer; l_Add holds friends not yet
			// shown, l_Remove holds shown entries no longer present.
			l_Add = FriendManager.instance.Friends.Except(GetFriendsList(), new PlayerInfoEqualityComparer()).ToList();
			l_Remove = GetFriendsList().Except(FriendManager.instance.Friends, new PlayerInfoEqualityComparer()).ToList();
		}
		else
		{
			l_Add = new List<PlayerInfo>(FriendManager.instance.Friends);
			l_Remove = new List<PlayerInfo>();
		}

		// performed if player not Winner (player directly behind him)
		// clearing processing players that requires cleaning
		foreach (PlayerInfo l_Right in l_Remove)
		{
			// The top slot is held outside the pages, so it is removed on its own and rebuilt
			// after the pages are packed.
			if (l_Right == m_Top.Player)
			{
				l_TopRemove = true;
				m_Top.Remove();
			}
			else
			{
				foreach (UIMenuFriendListPage l_Page in m_Pages)
					l_Page.Remove(l_Right);
			}
		}

		// add a blank page to end
		if (l_Add.Any() || l_Remove.Any())
		{
			// The blank group may still be attached to a page that is about to change; it is
			// returned to this panel and hidden until DisplayPages shows it again.
			if (m_BlankGroup.Parent.IsNotNULL())
			{
				if (m_BlankGroup.Parent.IsNotNULL())
					m_BlankGroup.Parent.UnlinkChild(m_BlankGroup);

				LinkChild(m_BlankGroup);

				m_BlankGroup.gameObject.SetActive(false);
			}
		}

		// scale back to remove (re-collecting page - each item move to the free position in Page at once)
		if (l_Remove.Any()) ResetPlaces();

		// recreate the top player
		if (l_TopRemove) UpdateTopFriendView();

		// calculate the number of pages that should be
		int l_PageCount = (FriendManager.instance.Friends.Count + FriendsPageCapacity - 1) / FriendsPageCapacity;

		// At least one page always exists, even with no friends, because the code below indexes
		// m_Pages[0].
		for (int i = m_Pages.Count; i < l_PageCount || i < 1; i++)
			CreateFriendsPageView(i);

		// Page 0 is never removed, for the same reason.
		for (int i = m_Pages.Count - 1; i >= l_PageCount && i > 0; i--)
			RemoveFriendsPageView(i);

		bool l_UpdatePlaces = false; // flag for updating positions 

		// Create the Winner
		if (m_Top.IsNULL())
		{
			UIMenuFriendListItem l_Item = null;
			if (l_Add.Any())
			{
				// The first new friend fills the top slot instead of a page cell; its page cell is
				// then taken by the empty entry added below.
				l_Item = m_Pages[0].CreateFriend(0, l_Add[0], m_ClipGroup);
				l_UpdatePlaces = true;
				l_Add.RemoveAt(0);
			}
			else
			{
				l_Item = m_Pages[0].CreateInviteFriendButton(0, m_ClipGroup);
			}

			l_Item.gameObject.SetActive(false);
			m_Top = l_Item;

			UpdateTopFriendView();
		}

		// -1 when every page is full; the loop then moves on to the next index, which assumes the
		// page count above left room for the new friends.
		int l_AddPage = m_Pages.FindIndex(x => x.Count < FriendsPageCapacity);

		for (int i = 0; i < l_Add.Count; i++)
		{
			if (l_AddPage < 0 || m_Pages[l_AddPage].Count >= FriendsPageCapacity)
				l_AddPage++;

			m_Pages[l_AddPage].Add(l_Add[i]);
		}

		if (l_UpdatePlaces)
		{
			// Advances past a full page the same way as the add loop.
			if (l_AddPage < 0 || m_Pages[l_AddPage].Count >= FriendsPageCapacity)
				l_AddPage++;

			// The empty entry keeps one cell free for the top friend to drop into during a swap.
			m_Pages[l_AddPage].Add(null); // Empty item of list if player has winner
		}

		// create items inside all page left as spaces 
		DisplayPages(true);

		m_FriendsView.OnUpdate += DisplayPages;
	}

	/// <summary> Reset Items position to help them to ignore gaps </summary>
	public void ResetPlaces()
	{
		if (!m_Pages.Any())
			return;

		// initialize the Winner
		if (m_Top.IsNULL())
		{
			UIMenuFriendListPage l_Page = m_Pages.Find(x => x.Any()); // Page that have players
			if (l_Page != null)
			{
				m_Top = l_Page.GetAndRemove(0);

				if (m_Top.IsNotNULL() && m_Top.Parent.IsNotNULL())
					m_Top.Parent.UnlinkChild(m_Top);

				m_ClipGroup.LinkChild(m_Top);
				m_Top.transform.localPosition = new Vector3(0, 0, m_Top.transform.localPosition.z);
			}
		}

		// Each item instantly replace to new prosition
		int l_Page_From = 1; // from where moving
		int l_Page_To = 0; // to where moving

		// arrange them
		while (l_Page_From < m_Pages.Count)
		{
			if (m_Pages[l_Page_From].Count > 0 && l_Page_From > l_Page_To)
			{
				if (m_Pages[l_Page_To].Count < FriendsPageCapacity)
				{
					m_Pages[l_Page_To].Add(m_Pages[l_Page_From], 0);
				}
				else
				{
					m_Pages[l_Page_To].Arrange();
					l_Page_To++;
				}
			}
			else
			{
				l_Page_From++;
			}
		}

		// The last target page is arranged here because the loop arranges a page only when it
		// becomes full.
		m_Pages[l_Page_To].Arrange();
	}

	public void UpdateTopFriendView()
	{
		if (this.IsNULL())
			return;

		if (m_TopFriendView.IsNotNULL())
			m_TopFriendView.Remove();

		m_TopFriendView = UINode.Create(m_ClipGroup, "top_friend_view", new Rect(RectInLCS.x, RectInLCS.y, m_FriendSize * 3, m_FriendSize));

		// Only a friend item has a player; the invite item (null Player) shows the invite button
		// instead.
		if (m_Top is UIMenuFriendListFriend) // player has Winner - display
		{
			UIStyle l_ButtonStyle = UIRender.GetStyle("invite_friends_plus");
			UIStyle l_Selected = new UIStyle(l_ButtonStyle);
			l_Selected.StateNormal.ImageName = null;

			PlayerInfo player = m_Top.Player;
			// The player is captured in a local, so the button opens the profile of the friend
			// shown when it was built, even after m_Top changes.
			UIButton.Create(m_TopFriendView, "profile_button_selected", m_TopFriendView.RectInLCS, string.Empty, l_Selected, () => { if (m_SelectTopFriendDelegate != null) m_SelectTopFriendDelegate(player); }, UIButtonHoverModificator.AppearingEffect);

			UINode l_FriendProfileNode = UINode.Create(m_TopFriendView, "top_friend_avatar_node", new Rect(0, 0, m_TopFriendView.RectInLCS.width, m_TopFriendView.RectInLCS.height));
			l_FriendProfileNode.IgnoreEvents = true;

			m_TopFriendProfile = UIPlayerProfileLite.Create(l_FriendProfileNode, "profile_Data_Selected", m_TopFriendView.RectInLCS, player, PlayerInfo.PropertyFlag.Nick | PlayerInfo.PropertyFlag.Amount | PlayerInfo.PropertyFlag.Online | PlayerInfo.PropertyFlag.Status);
		}
		else // There is no Winner - display Invite Button
		{
			m_TopFriendProfile = UINode.Create(m_TopFriendView, "top_invite", m_TopFriendView.RectInLCS);

			UIImage.Create(m_TopFriendProfile, "profile_button_invite_image", new Rect(0, 0, m_FriendSize, m_FriendSize), UIStyleStateType.Normal, UIRender.GetStyle("invite_friends_plus"));
			UIText.Create(m_TopFriendProfile, "profile_button_invite_label", new Rect(m_FriendSize, 0, m_FriendSize * 2, m_FriendSize), Language.Get("MAIN_INVITE_FRIENDS"), UIRender.GetStyle("menu_main_invite_friends"));

			UIButton.Create(m_TopFriendProfile, "profile_button_invite", new Rect(0, 0, m_FriendSize * 3, m_FriendSize), string.Empty, UIRender.GetStyle("menu_main_invite_friends"), () => { MenuFriends.Instantiate(InviteManager.IsSupport ? UIFriends.PageType.Invite_FB : UIFriends.PageType.Invite); }, UIButtonHoverModificator.AppearingEffect);
		}
	}

	// UINode methods -- //
	protected override void DoAwake()
	{
		base.DoAwake();
		// Refreshes the stranger row at once and then every 30 seconds; the update returns early
		// while the panel is inactive.
		InvokeRepeating("UpdateStrangersList", 0f, 30f);
	}

	protected override void DoEnable()
	{
		base.DoEnable();

		FriendManager.OnUpdateList += UpdateFriendList;

		// items that may have been added before enable is called.
		UpdateFriendList();

		// When the panel is enabled with friends and no swap running, the top view is rebuilt and
		// the top item hidden, because the view draws that friend.
		if (m_TopFriendView.IsNULL() && HasAnyFriend() && m_MoveCount == 0)
		{
			UpdateTopFriendView();
			// The item stays hidden while the top view shows that friend; it becomes visible only
			// during a swap.
			m_Top.gameObject.SetActive(false);
		}
	}

	protected override void DoDisable()
	{
		base.DoDisable();

		FriendManager.OnUpdateList -= UpdateFriendList;
	}

	protected override void DoDestroy()
	{
		m_FriendsView.OnUpdate -= DisplayPages;

		base.DoDestroy();
	}

	private void DisplayPages(bool _Immediate, bool _Scrolled = false)
	{
		// Pages are created lazily: a page is built only when every earlier page exists and the
		// one before it is visible, so hidden pages cost nothing until scrolled near.
		int l_Page = m_Pages.FindIndex(x => !x.IsLoaded); // find first not loaded.

		// check if the page load if all previous loaded
		if (l_Page == 0 || (l_Page > 0 && m_Pages[l_Page - 1].IsVisible))
		{
			for (int i = l_Page; i < m_Pages.Count; i++)
			{
				if (!m_Pages[i].IsLoaded)
					m_Pages[i].Create(m_FriendsView, i, m_FriendsPageWidth, m_FriendsPageHeight, m_FriendSize);

				if (!m_Pages[i].IsVisible)
					break;
			}
		}

		// Last page has blank cells (if visible)
		if (m_Pages[m_Pages.Count - 1].IsVisible)
		{
			m_BlankGroup.gameObject.SetActive(true);

			m_Pages[m_Pages.Count - 1].SetBlanks(m_BlankGroup, m_Blanks);
		}

		// boundary 
		m_FriendsView.Lock = m_FriendsView.Movable.GetChilds().Count <= 1;
		m_FriendsView.Movable.ApplyBoundChildRectToSelf();
	}

	private UIMenuFriendListPage CreateFriendsPageView(int _Page)
	{
		UIMenuFriendListPage l_Page = new UIMenuFriendListPage(m_FriendRects, ChangeWithTop);
		m_Pages.Add(l_Page);
		return m_Pages.Last();
	}

	private void RemoveFriendsPageView(int _Page)
	{
		m_Pages[_Page].Remove();
		m_Pages.RemoveAt(_Page);
	}

	/// <summary> checks for friends </summary>
	/// <returns>true if has</returns>
	private bool HasAnyFriend()
	{
		// True when the top slot holds a real player or the first page has any entry.
		return (m_Top.IsNotNULL() && m_Top.Player != null) || (m_Pages.Any() && m_Pages[0].Any());
	}

	/// <summary> get this friends </summary>
	private IEnumerable<PlayerInfo> GetFriendsList()
	{
		if (m_Top.IsNULL()) yield break; // no friends

		// The top item counts first; the invite item has no player and is skipped.
		if (m_Top.Player != null) yield return m_Top.Player; // there is Winner, return him

		foreach (UIMenuFriendListPage l_Page in m_Pages) // every page return (empty page if there are no friends)
		{
			foreach (PlayerInfo l_Friend in l_Page.GetFriends())
				if (l_Friend != null)
					yield return l_Friend;
		}
	}

	/// <summary> search for players on friend list </summary>
	private UIMenuFriendListPage FindPlayersPage(PlayerInfo _Player)
	{
		foreach (UIMenuFriendListPage l_Page in m_Pages)
			if (l_Page.HasPlayer(_Player))
				return l_Page;

		return null;
	}

	/// <summary> change  friends with winner </summary>
	private void ChangeWithTop(UIMenuFriendListItem _Item)
	{
		// moving
		m_MoveCount++;

		// stop animations
		m_Top.StopAllCoroutines();

		// start animation
		m_Top.gameObject.SetActive(true);
		_Item.gameObject.SetActive(true);

		// check Item position
		UIMenuFriendListPage l_Page = FindPlayersPage(_Item.Player);
		UIMenuFriendListItem l_Selected = m_Top;

		// change places
		m_Top = _Item;
		// The old top item takes over the cell the tapped item leaves, so the page keeps the same
		// cell layout after the swap.
		l_Selected.MoveToPlace = m_Top.MoveToPlace;

		// Reparenting to the clip group would make the item jump; keeping its on-screen position
		// in this panel's space lets it animate up from where it was tapped.
		Vector3 l_TopCancelPosition = transform.InverseTransformPoint(m_Top.transform.position);
		m_Top.Parent.UnlinkChild(m_Top);
		m_ClipGroup.LinkChild(m_Top);
		m_Top.transform.localPosition = new Vector3(l_TopCancelPosition.x, l_TopCancelPosition.y, m_Top.transform.localPosition.z);
		m_Top.MoveTo(m_ClipGroup, Vector2.zero, 0f, () =>
		{
			m_Top.StopAllCoroutines();
			m_Top.gameObject.SetActive(false);

			UpdateTopFriendView();
		});

		// set movable
		l_Selected.MoveTo(l_Page.Page, new Vector2(m_FriendRects[l_Selected.MoveToPlace].x, m_FriendRects[l_Selected.MoveToPlace].y), .25f, () =>
		{
			l_Selected.StopAllCoroutines();

			l_Page.SetMovedItem(l_Selected);

			m_MoveCount--;

			// if there is request to refresh then refresh
			if (m_MoveCount == 0 && m_NeedsUpdate)
			{
				UpdateFriendList();
				m_NeedsUpdate = false;
			}
		});

		// hide the top profile
		m_TopFriendView.Remove();
	}

	private void UpdateStrangersList()
	{
		if (this.IsNULL() || !gameObject.activeInHierarchy) return;

		if (!Connector.Instance.Blocked)
		{
			System.Action<string> OnError = (_Error) =>
			{
				// The reply may arrive after the panel was destroyed or hidden, so each callback
				// checks again before touching the view.
				if (this.IsNULL() || !gameObject.activeInHierarchy) return;
				if (m_StrangersView.IsNotNULL())
					m_StrangersView.Remove();
			};

			System.Action<PlayerInfo[]> OnSuccess = (_Strangers) =>
			{
				if (this.IsNULL() || !gameObject.activeInHierarchy) return;
				if (m_StrangersView.IsNotNULL())
					m_StrangersView.Remove();

				// The strangers view is rebuilt from scratch on every success; an empty result
				// leaves an empty view.
				m_StrangersView = UIDraggable.Create(m_ClipGroup, "strangers_view", StrangersRect, new Vector2(1f, 0f), UIDraggable.DraggableBehavior.Auto);

				if (_Strangers != null && _Strangers.Length > 0)
				{
					Rect[] l_FriendRects = new Rect[m_FriendsPageWidth]; // rect list
					for (int i = 0, l_Count = 0; i < m_FriendsPageWidth; i++)
					{
						l_FriendRects[l_Count] = new Rect(i * m_FriendSize, 0, m_FriendSize, m_FriendSize);
						l_Count++;
					}

					// Ceiling division into pages of one row: 9 strangers with width 3 give 3
					// pages, 7 give 3 with the last page partly filled.
					for (int l_PateIndex = Mathf.CeilToInt((float)_Strangers.Length / (float)m_FriendsPageWidth), i = 0; i < l_PateIndex; i++)
					{
						UINode l_StrangerParentNode = UINode.Create(m_StrangersView.Movable, string.Format("pate_{0}", i), new Rect(i * m_FriendsPageWidth * m_FriendSize, 0, m_FriendsPageWidth * m_FriendSize, m_FriendSize));
						l_StrangerParentNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;
						for (int j = 0; j < l_FriendRects.Length; j++)
						{
							int l_StrangerIndex = i * m_FriendsPageWidth + j;

							// Skips the unused cells on the last partial page.
							if (l_StrangerIndex >= _Strangers.Length)
								continue;

							PlayerInfo l_Stranger = _Strangers[l_StrangerIndex];
							UINode l_StrangerNode = UINode.Create(l_StrangerParentNode, "avatar_node_" + l_StrangerIndex, l_FriendRects[j]);
							UIPlayerAvatar.Create(l_StrangerNode, "stranger_profile_face_" + l_StrangerIndex, l_StrangerNode.RectInLCS, l_Stranger, false);
							UIButton.Create(l_StrangerNode, "stranger_profile_button_" + l_StrangerIndex, l_StrangerNode.RectInLCS, string.Empty, UIRender.GetStyle("menu_main_invite_friends"), () => { if (m_SelectStrangerDelegate != null) m_SelectStrangerDelegate(l_Stranger); }, UIButtonHoverModificator.AppearingEffect);
						}
					}

					m_StrangersView.Movable.ApplyBoundChildRectToSelf();
				}
			};

			GameClient.instance.Send(new GetStrangers(OnSuccess, OnError, 9));
		}
	}
	// ----------------- //
}

public class UIMenuFriendListFriend : UIMenuFriendListItem
{
	// Internal variables =========================================================== //
	private PlayerInfo m_Player;

	// Methods ====================================================================== //
	/// <summary> Drop friends window </summary>
	///  <param name="_Group">Parent Node</param>
	/// <param name="_ID">Node ID</param>
	/// <param name="_PlaceToRect">Interpreter place to rect</param>
	/// <param name="_Place">Position in window</param>
	/// <param name="_Action">On Button Action</param>
	/// <param name="_Friend">Friend Data</param>
	public static UIMenuFriendListFriend Create(UINode _Group, string _ID, System.Func<int, Rect> _PlaceToRect, int _Place, System.Action _Action, PlayerInfo _Friend)
	{
		UIMenuFriendListFriend l_Friend = UITools.CreateObject<UIMenuFriendListFriend>(_Group, _ID);
		l_Friend.Create(_PlaceToRect, _Place, _Group, _Action, _Friend);
		return l_Friend;
	}

	// Properties =================================================================== //
	protected override UIStyle ButtonStyle { get { return UIRender.GetStyle("invite_friend_avatar"); } }
	public override PlayerInfo Player { get { return m_Player; } }

	// Methods ====================================================================== //
	/// <summary> Drop friends window </summary>
	/// <param name="_PlaceToRect">Interpreter place to rect</param>
	/// <param name="_Place">Position in window</param>
	/// <param name="_Action">On Button Action</param>
	/// <param name="_Friend">Friend Data</param>
	public void Create(System.Func<int, Rect> _PlaceToRect, int _Place, UINode _Group, System.Action _Action, PlayerInfo _Friend)
	{
		m_Player = _Friend;
		base.Create(_PlaceToRect, _Place, _Group, _Action);
	}

	// UINode methods -- //
	protected override void CreateContent()
	{
		UIPlayerAvatar.Create(this, "user_profile_face", this.RectInLCS, Player, true);
	}
	// ----------------- //
}

public class UIMenuFriendListInvite : UIMenuFriendListItem
{
	// Methods ====================================================================== //
	/// <summary> Drop friends window </summary>
	/// <param name="_Group">Parent Node</param>
	/// <param name="_ID">Node ID</param>
	/// <param name="_PlaceToRect">Interpreter place to rect</param>
	/// <param name="_Place">Position in window</param>
	/// <param name="_Action">On Button Action</param>
	public static UIMenuFriendListInvite Create(UINode _Group, string _ID, System.Func<int, Rect> _PlaceToRect, int _Place, System.Action _Action)
	{
		UIMenuFriendListInvite l_Invite = UITools.CreateObject<UIMenuFriendListInvite>(_Group, _ID);
		l_Invite.Create(_PlaceToRect, _Place, _Group, _Action);
		return l_Invite;
	}

	// Properties =================================================================== //
	protected override UIStyle ButtonStyle { get { return UIRender.GetStyle("invite_friends_plus"); } }
	public override PlayerInfo Player { get { return null; } }
}

public abstract class UIMenuFriendListItem : UINode
{
	private const float ANIMATION_TIME = 0.5f;

	// Internal variables ============================================================ //
	private int m_Place;
	private UINode m_Group;
	private System.Func<int, Rect> m_PlaceToRect;
	private System.Action m_OnEndAnimation;
	private bool m_Moving;
	private Vector3 m_Destination;

	// Properties ==================================================================== //
	protected abstract UIStyle ButtonStyle { get; }
	public abstract PlayerInfo Player { get; }

	// Methods ======================================================================= //
	/// <summary> Drop friend items </summary>
	/// <param name="_PlaceToRect">Interpreter place to rect</param>
	/// <param name="_Place">Position in Window</param>
	/// <param name="_Action">On Button Press Action</param>
	public void Create(System.Func<int, Rect> _PlaceToRect, int _Place, UINode _Group, System.Action _Action)
	{
		m_PlaceToRect = _PlaceToRect;
		m_Place = _Place;
		MoveToPlace = _Place;
		m_Group = _Group;

		// Place must be set before this call, since it maps the place to the item rect.
		base.Create(m_PlaceToRect(Place));
		CreateContent();

		UIButton.Create(this, string.Format("user_profile_button_{0}", _Place), RectInLCS, string.Empty, ButtonStyle, _Action, UIButtonHoverModificator.AppearingEffect);
	}

	/// <summary> set place to change it's coordinates </summary>
	public int Place
	{
		get { return m_Place; }
		set
		{
			// Setting Place moves the item at once and resets MoveToPlace, so any pending swap
			// target is cleared.
			Rect = m_PlaceToRect(value);
			m_Place = value;
			MoveToPlace = m_Place;
			IgnoreEvents = false;
		}
	}

	/// <summary> Parent group </summary>
	public UINode Group
	{
		get { return m_Group; }
		set
		{
			if (Parent.IsNotNULL())
				Parent.UnlinkChild(this);

			m_Group = value;

			if (m_Group.IsNotNULL())
				m_Group.LinkChild(this);
		}
	}

	public int MoveToPlace { get; set; }

	protected virtual void CreateContent() { }

	private IEnumerator MoveToCoroutine(UINode _ToNode, Vector2 _Position)
	{
		for (float t = 0f; t < ANIMATION_TIME; t += Time.deltaTime)
		{
			float tClamped = Mathf.Clamp01(t / ANIMATION_TIME);
			Vector3 pos = transform.localPosition;
			SetDestination(_ToNode, _Position);
			Vector3 to = m_Destination;
			// Ease-out quadratic, p = t(2 - t): at t = 0.5 of the duration p = 0.75, so three
			// quarters of the distance is covered by the halfway point.
			float p = -tClamped * (tClamped - 2f);

			// At p = 1 the back-solve divides by zero (1 - p), so the item snaps to the
			// destination instead.
			if (Mathf.Approximately(p, 1f))
				transform.localPosition = to;
			else
			{
				// Back-solves the start point from the current position and progress, so the tween
				// follows a destination recomputed every frame (the target node may scroll)
				// without storing the start point.
				Vector3 from = new Vector3(
					(pos.x - p * to.x) / (1f - p),
					(pos.y - p * to.y) / (1f - p),
					pos.z);

				// Evaluates progress one frame ahead; without it the item would stay on the
				// current point, since the back-solved start makes the current p reproduce the
				// present position.
				float tClamped2 = Mathf.Clamp01((t + Time.deltaTime) / ANIMATION_TIME);
				p = -tClamped2 * (tClamped2 - 2f);

				if (Mathf.Approximately(p, 1f))
					transform.localPosition = to;
				else
					transform.localPosition = from + p * (to - from);
			}

			yield return new WaitForEndOfFrame();
			if (this.IsNULL()) yield break;
		}

		if (m_OnEndAnimation != null)
			m_OnEndAnimation();

		m_Moving = false;
		IgnoreEvents = false;
	}

	private IEnumerator DelayCoroutine(float _Delay, System.Action _OnDelayEnd)
	{
		// Only half of the requested delay is waited, so a delay of 0.25 holds the item for 0.125
		// seconds.
		yield return new WaitForSeconds(_Delay * 0.5f);
		if (this.IsNULL()) yield break;
		if (_OnDelayEnd != null) _OnDelayEnd();
	}

	protected override void DoEnable()
	{
		base.DoEnable();

		// If the item was disabled mid-move, the coroutine died with it; snapping to the
		// destination and firing the callback keeps the callers' move counter balanced.
		if (m_Moving)
		{
			IgnoreEvents = false;
			m_Moving = false;
			transform.localPosition = m_Destination;

			if (m_OnEndAnimation != null)
				m_OnEndAnimation();
		}
	}

	private void SetDestination(UINode _ToNode, Vector2 _Position)
	{
		// The destination is kept in the parent's local space, so it follows the target node if
		// that node moves.
		m_Destination = Parent.transform.InverseTransformPoint(_ToNode.transform.position);
		m_Destination.x += _Position.x;
		m_Destination.y += _Position.y;
		m_Destination.z = this.transform.localPosition.z;
	}

	public void MoveTo(UINode _ToNode, Vector2 _Position, float _Delay = 0f, System.Action _OnEndAnimation = null)
	{
		// Input stays blocked while moving, so a second tap cannot start another swap on the same
		// item; it is cleared when the move ends or when Place is set.
		IgnoreEvents = true;
		m_OnEndAnimation = _OnEndAnimation;
		m_Moving = true;
		SetDestination(_ToNode, _Position);
		StartCoroutine(DelayCoroutine(_Delay, () =>
		{
			// Stops this delay coroutine and any earlier move, so two tweens never write to the
			// same transform.
			StopAllCoroutines();
			StartCoroutine(MoveToCoroutine(_ToNode, _Position));
		}));
	}
}
