/*
 * Builds and runs one lobby screen per game. The screen has a table list, a bottom control panel
 * (profile, a draggable friends strip and a friends toggle) and a top filter bar whose content
 * swaps between game-specific filters and a friends title. The static Instantiate entry point
 * chooses among three paths: switch to an existing table view, reuse the lobby cached for the
 * current game in a static dictionary, or build a new subclass through Create and then Initialize
 * it. Initialize registers this view in the controller's TableDisplays and TableFilters lists.
 * SwitchDisplayFriend, DisplayFriends and SelectTable are the public entry points for updating the
 * display.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public abstract class MenuLobby : MultiviewNode, IUIFriendsFilter, IUITableDisplay, IUILobbyView
{
	/// <summary>
	/// Title and subtitle pair that follows whichever table the supplied delegate returns. It shows
	/// that table's game title and buy-in text and fades and slides as the table moves away from
	/// this node's centre.
	/// </summary>
	private class UILobbyFriendsTitle : UINode
	{
		private UIText m_Title;

		private UIText m_Subtitle;

		/// <summary>
		/// Evaluated again on every access, so the texts follow whatever table the delegate returns
		/// at that moment rather than a fixed table.
		/// </summary>
		private Func<UIBaseTableView> m_GetTable;

		private string Title
		{
			get
			{
				return (!ExtensionUINode.IsNotNULL(CurrentTable)) ? string.Empty : Account.instance.GetTitleByGameID(CurrentTable.TableInfo.GameID).ToUpperInvariant();
			}
		}

		private string Subtitle
		{
			get
			{
				if (ExtensionUINode.IsNULL(CurrentTable))
				{
					return string.Empty;
				}
				// Yields the formatted buy-in only when HasBuyinInfo is false; an empty result
				// makes UpdatePositions hide the subtitle node.
				return (!CurrentTable.HasBuyinInfo) ? Language.Format("LOBBY_POKER_BUYIN", CurrentTable.TableInfo.BuyinToString()).ToUpperInvariant() : string.Empty;
			}
		}

		private UIBaseTableView CurrentTable
		{
			get
			{
				return (m_GetTable == null) ? null : m_GetTable();
			}
		}

		public static UILobbyFriendsTitle Create(UINode _Group, string _ID, Rect _Rect, Func<UIBaseTableView> _CurrentTable)
		{
			UILobbyFriendsTitle uILobbyFriendsTitle = UITools.CreateObject<UILobbyFriendsTitle>(_Group, _ID);
			// The private overload sets the rect and builds both text children before the node is
			// handed back.
			uILobbyFriendsTitle.Create(_Rect, _CurrentTable);
			return uILobbyFriendsTitle;
		}

		private void Update()
		{
			// With no table, SetTitles writes empty strings into both texts, and none of the fade
			// or slide logic runs.
			if (ExtensionUINode.IsNULL(CurrentTable))
			{
				SetTitles();
				return;
			}
			// The horizontal distance between the table's centre and this node's centre is
			// doubled, capped at the width and divided by the width. Example: width 800 and
			// distance 100 give 200/800 = 0.25; a distance of 400 or more gives 1.
			float offsetRatio = Mathf.Clamp01(Mathf.Min(Mathf.Abs(CurrentTable.RectInWCS.center.x - RectInWCS.center.x) * 2f, RectInWCS.width) / RectInWCS.width);
			// Fades out twice as fast as the offset grows, so the title is fully transparent once
			// the table is a quarter of the width away. Example: offsetRatio 0.25 gives alpha 0.5, offsetRatio 0.5
			// or more gives 0.
			float alpha = Mathf.Max(0f, 1f - offsetRatio * 2f);
			if (ExtensionUINode.IsNotNULL(m_Subtitle))
			{
				m_Title.Alpha = alpha;
			}
			if (ExtensionUINode.IsNotNULL(m_Subtitle))
			{
				m_Subtitle.Alpha = alpha;
			}
			float tableOffset = CurrentTable.RectInWCS.center.x - RectInWCS.center.x;
			float titleOffset = m_Title.RectInWCS.center.x - RectInWCS.center.x;
			// Repositioning happens only when the title or the table is more than 50 units off
			// centre; inside that band the title keeps its current x.
			if (Mathf.Abs(titleOffset) > 50f || Mathf.Abs(tableOffset) > 50f)
			{
				if (ExtensionUINode.IsNotNULL(m_Title))
				{
					// x = table x + half the table width − 50·sign(tableOffset) − half the title
					// width. Example: table x 100, table width 600, title width 200, table to the
					// right: 100 + 300 − 50 − 100 = 250. Mathf.Sign returns 1 for zero.
					m_Title.transform.position = new Vector3(CurrentTable.transform.position.x + CurrentTable.RectInLCS.width * 0.5f - 50f * Mathf.Sign(tableOffset) - m_Title.RectInLCS.width * 0.5f, m_Title.transform.position.y, m_Title.transform.position.z);
				}
				if (ExtensionUINode.IsNotNULL(m_Subtitle))
				{
					m_Subtitle.transform.position = new Vector3(CurrentTable.transform.position.x + CurrentTable.RectInLCS.width * 0.5f - 50f * Mathf.Sign(tableOffset) - m_Subtitle.RectInLCS.width * 0.5f, m_Subtitle.transform.position.y, m_Subtitle.transform.position.z);
				}
			}
			// Runs every frame after the horizontal step, so text changes and the subtitle's
			// visibility are picked up continuously.
			UpdatePositions();
		}

		private void UpdatePositions()
		{
			// Layout needs both text nodes; if either is missing, nothing is updated, including
			// the text.
			if (ExtensionUINode.IsNULL(m_Title) || ExtensionUINode.IsNULL(m_Subtitle))
			{
				return;
			}
			SetTitles();
			m_Subtitle.gameObject.SetActive(!string.IsNullOrEmpty(m_Subtitle.Text));
			// Centres the title alone, or, when there is a subtitle, centres the title and
			// subtitle stack with a 4-unit gap. Example: height 82, title 30, subtitle 20 gives
			// (82−20−30−4)/2 = 14; without the subtitle, (82−30)/2 = 26.
			float titleY = (RectInLCS.height - m_Title.Rect.height) * 0.5f;
			if (!string.IsNullOrEmpty(m_Subtitle.Text))
			{
				titleY = (RectInLCS.height - m_Subtitle.Rect.height - m_Title.Rect.height - 4f) * 0.5f;
			}
			// Only the title's y changes; the subtitle keeps the y it was given in Create.
			m_Title.RectInLCS = new Rect(m_Title.RectInLCS.x, titleY, m_Title.RectInLCS.width, m_Title.RectInLCS.height);
		}

		private void SetTitles()
		{
			m_Subtitle.Text = Subtitle;
			m_Title.Text = Title;
		}

		private void Create(Rect _Rect, Func<UIBaseTableView> _GetTable)
		{
			// The base Create must run first so this node has its rect. m_GetTable must be set
			// before the Title and Subtitle getters are read below, because both call it.
			Create(_Rect);
			m_GetTable = _GetTable;
			float titleHeight = UIRender.GetStyle("lobby_friends_title_top_menu").CalcSize(Title, _Rect.width, true).y;
			// Starts at x 204 and is 408 narrower than the panel, leaving room for the 200-wide
			// logo plus 4-wide separator on the left and the 200-wide back button plus separator
			// on the right.
			m_Title = UIText.Create(this, "table_friends_title", new Rect(204f, 0f, _Rect.width - 400f - 8f, titleHeight), Title, UIRender.GetStyle("lobby_friends_title_top_menu"), false, default(int?));
			float subtitleHeight = UIRender.GetStyle("lobby_friends_subtitle_top_menu").CalcSize(Subtitle, _Rect.width, true).y;
			m_Subtitle = UIText.Create(this, "table_friends_subtitle", new Rect(204f, titleHeight, _Rect.width - 400f - 8f, subtitleHeight), Subtitle, UIRender.GetStyle("lobby_friends_subtitle_top_menu"), false, default(int?));
			UpdatePositions();
		}
	}

	protected const float CONTROL_PANEL_PROFILE_WIDTH = 240f;

	protected const float CONTROL_PANEL_FRIENDS_BUTTON_WIDTH = 150f;

	/// <summary>
	/// Height of the bottom control panel; Initialize also subtracts it when centring the table
	/// list vertically.
	/// </summary>
	protected const float CONTROL_PANEL_HEIGHT = 145f;

	protected const float SEPARATOR_WIDTH = 4f;

	private const float CONTROL_PANEL_TOP_OFFSET = 21f;

	private const float CONTROL_PANEL_FRIENDS_ELEMENTS_OFFSET = 43f;

	private const float CONTROL_PANEL_AVATAR_SIZE = 80f;

	/// <summary>
	/// Left inset of both filter sub-panels, so they begin to the right of the popup menu button.
	/// </summary>
	private const float POPUP_BUTTON_WIDTH = 57f;

	/// <summary>
	/// One lobby per GameID, shared by every instance. DestroyInstance removes the lobbies but
	/// leaves their entries, so Instantiate checks IsNULL before reusing one.
	/// </summary>
	private static readonly Dictionary<GameID, MenuLobby> m_MenuInstance = new Dictionary<GameID, MenuLobby>();

	/// <summary>
	/// Keyed by Enum so each subclass can use its own button enum; SetFilterButton overwrites an
	/// existing key.
	/// </summary>
	private readonly Dictionary<Enum, UIButton> m_Buttons = new Dictionary<Enum, UIButton>();

	private UIDraggable m_FriendsList;

	private UINode m_FriendsNode;

	protected UITableList m_TableList;

	private UITablesLoader m_TablesLoader;

	private UIToggle m_ToggleFriend;

	private UIText m_ToggleFriendLabel;

	private UIText m_BetsLabel;

	private UINode m_FriendsFilterPanel;

	protected UINode m_CommonFilterPanel;

	protected UINode m_FilterPanel;

	protected UINode m_ControlPanel;

	protected abstract UIBuyInWheelLobby BetsWheel
	{
		get;
	}

	public abstract UILobbyController Controller
	{
		get;
	}

	public override UIEventType SupportEvents
	{
		get
		{
			// Adds Input to the base events so the Escape key reaches OnProcessEvent.
			return base.SupportEvents | UIEventType.Input;
		}
	}

	protected virtual string TableForYouString
	{
		get
		{
			return Language.Get("LOBBY_TABLE_FOR_YOU");
		}
	}

	protected virtual string BuyInWheelTitle
	{
		get
		{
			return Language.Get("BUY_IN_WHEEL_TITLE");
		}
	}

	protected UIStyle LogoStyle
	{
		get
		{
			// Chosen from the app-wide default game, not the account's current game. Several games
			// share the baccarat label, and unlisted games fall back to the poker label.
			switch (AppConfig.DEFAULT_GAME_ID)
			{
			case GameID.BLACKJACK:
				return UIRender.GetStyle("lobby_blackjack_label");
			case GameID.OMAHA:
				return UIRender.GetStyle("lobby_omaha_label");
			case GameID.POKER:
				return UIRender.GetStyle("lobby_poker_label");
			case GameID.ROULETTE:
				return UIRender.GetStyle("lobby_roulette_label");
			case GameID.BACCARAT:
				return UIRender.GetStyle("lobby_baccarat_label");
			case GameID.TCPOKER:
				return UIRender.GetStyle("lobby_baccarat_label");
			case GameID.SBPOKER:
				return UIRender.GetStyle("lobby_baccarat_label");
			case GameID.SLOTS:
				return UIRender.GetStyle("lobby_baccarat_label");
			default:
				return UIRender.GetStyle("lobby_poker_label");
			}
		}
	}

	public static void Instantiate()
	{
		Instantiate(null, true, MultiviewSlot.ALL);
	}

	public static void Instantiate(PlayerInfo _SelectedPlayer, bool _Switch = true, MultiviewSlot _Slot = MultiviewSlot.ALL)
	{
		// HD builds skip all of this and open the main menu instead.
		if (!AppConfig.IS_HD)
		{
			if (Account.instance.EnableMultiview && TableManager.Instance.HasTableView())
			{
				foreach (MultiviewNode view in MultiviewManager.Instance.Views)
				{
					// In Mode1, the first table view that is not temporal gets focus and no lobby
					// is opened.
					if (MenuUtils.IsTable(view) && !(view as Table).IsTemporal && AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode1)
					{
						MultiviewManager.Instance.SwitchToView(view.Slot);
						return;
					}
				}
				if (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2)
				{
					MultiviewNode leftView = MultiviewManager.Instance.GetViewInSlot(MultiviewSlot.BOTTOM_LEFT);
					MultiviewNode rightView = MultiviewManager.Instance.GetViewInSlot(MultiviewSlot.BOTTOM_RIGHT);
					// In Mode2 this acts only when both bottom slots hold tables, and then always
					// returns without opening a lobby.
					if (MenuUtils.IsTable(leftView) && MenuUtils.IsTable(rightView))
					{
						// With both tables temporal there is nowhere to show the lobby, so the
						// user gets an error dialog and the error is logged.
						if ((leftView as Table).IsTemporal && (rightView as Table).IsTemporal)
						{
							UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_TOO_MANY_TABLES"));
							StatisticManager.LogErrorMessage("ERROR_TOO_MANY_TABLES");
						}
						else if (!(rightView as Table).IsTemporal)
						{
							MultiviewManager.Instance.SwitchToView(MultiviewSlot.BOTTOM_RIGHT);
						}
						else
						{
							MultiviewManager.Instance.SwitchToView(MultiviewSlot.BOTTOM_LEFT);
						}
						return;
					}
				}
			}
			GameID currentGame = Account.instance.CurrentGame;
			MenuLobby value;
			// A new lobby is built when nothing is cached or the cached object has been destroyed.
			if (!m_MenuInstance.TryGetValue(currentGame, out value) || ExtensionUINode.IsNULL(value))
			{
				// The result is stored before the null check, so an unsupported game stores null
				// and is rebuilt on the next call.
				value = (m_MenuInstance[currentGame] = Create(currentGame, GetSlot(_Slot), _Switch));
				if (ExtensionUINode.IsNotNULL(value))
				{
					value.Initialize(_SelectedPlayer, _Switch);
				}
			}
			else
			{
				// A cached lobby that sits in no slot is attached again; one that is already
				// placed just gets focus.
				if (!MultiviewManager.Instance.GetSlotByView(value).HasValue)
				{
					MenuUtils.AttachView(GetSlot(_Slot), value, _Switch);
				}
				else
				{
					MultiviewManager.Instance.SwitchToView(value.Slot);
				}
				if (ExtensionUINode.IsNotNULL(value))
				{
					// Reuse goes through Select rather than Initialize, so UI children are not
					// built twice.
					value.Select(_SelectedPlayer, _Switch);
				}
			}
		}
		else
		{
			MenuMain.Instantiate(_SelectedPlayer, _Switch);
		}
	}

	public static void DestroyInstance()
	{
		// Only live entries are removed; the dictionary itself is not cleared.
		foreach (MenuLobby value in m_MenuInstance.Values)
		{
			if (ExtensionUINode.IsNotNULL(value))
			{
				value.Remove();
			}
		}
	}

	protected override void OnEnableView()
	{
		base.OnEnableView();
		// Keeps GameObject activity in step with the view's enabled state.
		base.gameObject.SetActive(true);
	}

	protected override void OnDisableView()
	{
		base.OnDisableView();
		base.gameObject.SetActive(false);
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		// Sizes this node to the full viewport at Awake, before Initialize lays out children
		// against RectInLCS.
		Create(UICamera.viewPort);
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		base.OnProcessEvent(_Event);
		// Escape returns to the main menu and consumes the event so nothing else handles it.
		if (_Event.Type == UIEventType.Input && _Event.KeyCode == KeyCode.Escape)
		{
			MenuMain.Instantiate();
			UseEvent(_Event);
		}
	}

	protected override void DoEnable()
	{
		base.DoEnable();
		// Subscribes only while enabled and unsubscribes in DoDisable, so a hidden lobby ignores
		// game changes.
		Account.instance.CurrentGameChanged += OnCurrentGameChanged;
	}

	protected override void DoDisable()
	{
		base.DoDisable();
		Account.instance.CurrentGameChanged -= OnCurrentGameChanged;
	}

	public virtual void SelectTable(TableInfo _Table, bool _Immediate)
	{
		if (ExtensionUINode.IsNotNULL(BetsWheel))
		{
			BetsWheel.SelectTable(_Table, _Immediate);
		}
	}

	/// <summary>
	/// The label text follows Controller.ShowFriends rather than _Value. Friends mode hides the
	/// buy-in wheel and its label and shows the friends strip; leaving friends mode empties the
	/// strip.
	/// </summary>
	public virtual void SwitchDisplayFriend(bool _Value, bool _UpdateCategory)
	{
		if (ExtensionUINode.IsNotNULL(m_ToggleFriendLabel))
		{
			m_ToggleFriendLabel.Text = ((!Controller.ShowFriends) ? Language.Get("LOBBY_FRIENDS") : Language.Get("LOBBY_ALL"));
		}
		if (ExtensionUINode.IsNotNULL(m_ToggleFriend))
		{
			m_ToggleFriend.Toggled = _Value;
		}
		if (ExtensionUINode.IsNotNULL(BetsWheel))
		{
			BetsWheel.gameObject.SetActive(!_Value);
		}
		if (ExtensionUINode.IsNotNULL(m_BetsLabel))
		{
			m_BetsLabel.gameObject.SetActive(!_Value);
		}
		if (ExtensionUINode.IsNotNULL(m_FriendsNode))
		{
			m_FriendsNode.gameObject.SetActive(_Value);
		}
		if (!_Value)
		{
			m_FriendsList.Movable.RemoveAllNodes();
		}
		// Both filter panels read the toggle after it was set to _Value above, so exactly one of
		// them is visible when both exist.
		if (ExtensionUINode.IsNotNULL(m_FriendsFilterPanel))
		{
			m_FriendsFilterPanel.gameObject.SetActive(m_ToggleFriend.Toggled);
		}
		if (ExtensionUINode.IsNotNULL(m_CommonFilterPanel))
		{
			m_CommonFilterPanel.gameObject.SetActive(!m_ToggleFriend.Toggled);
		}
	}

	public void DisplayFriends(PlayerInfo[] _Friends, PlayerInfo _SelectedFriend)
	{
		// The strip is rebuilt from scratch on each call.
		m_FriendsList.Movable.RemoveAllNodes();
		UIStyle style = UIRender.GetStyle("lobby_friend_frame");
		// An empty array shows a placeholder message 12 units above the strip instead of avatars.
		if (_Friends.Length == 0)
		{
			UIText.Create(m_FriendsList.Movable, "no_online_friends_label", new Rect(m_FriendsList.RectInLCS.x, m_FriendsList.RectInLCS.y - 12f, m_FriendsList.RectInLCS.width, m_FriendsList.RectInLCS.height), Language.Get("LOBBY_NO_FRIEND_ONLINE"), UIRender.GetStyle("lobby_control_panel_tips"));
			return;
		}
		for (int i = 0; i < _Friends.Length; i++)
		{
			PlayerInfo friend = _Friends[i];
			// Highlighting matches by ID, so a different PlayerInfo object for the same friend is
			// still marked active.
			UIStyleStateType style_state = (_SelectedFriend != null && friend.ID == _SelectedFriend.ID) ? UIStyleStateType.Active : UIStyleStateType.Normal;
			// Each friend gets a 123-wide slot placed side by side; the third friend (i = 2)
			// starts at x 246.
			UINode uINode = UINode.Create(m_FriendsList.Movable, friend.Nick + ".avatarGroup", new Rect(123f * (float)i, 0f, 123f, 80f), false);
			Rect rectInLCS = default(Rect);
			rectInLCS.xMin = uINode.RectInLCS.xMin + 21f + 0.5f;
			rectInLCS.xMin += 2f;
			rectInLCS.yMin = uINode.RectInLCS.yMin + 2f + 21f;
			// Height and width are assigned last, overriding the sizes the xMin and yMin setters
			// changed. For a group rect of (0, 0, 123, 80) this gives x 23.5, y 23, 78 by 78.
			rectInLCS.height = uINode.RectInLCS.height - 2f;
			rectInLCS.width = uINode.RectInLCS.width - 43f - 2f;
			// The frame extends 10 units past the avatar on every side.
			Rect frameRect = new Rect(rectInLCS.x - 10f, rectInLCS.y - 10f, rectInLCS.width + 20f, rectInLCS.height + 20f);
			UIPlayerAvatar.Create(uINode, friend.Nick + ".avatar", rectInLCS, friend, friend.Online);
			UIImage.Create(uINode, friend.Nick + ".frame", frameRect, style_state, style, false);
			// friend is declared inside the loop, so each button's closure selects its own friend.
			UIButton.Create(uINode, friend.Nick + ".button", rectInLCS, string.Empty, true, UIStyle.none, delegate
			{
				Controller.SelectFriend(friend);
			});
			UIStyle nickStyle = UIRender.GetStyle("lobby_control_panel_tips");
			Rect rect = new Rect(3f, uINode.RectInLCS.height + 7f + 21f, 120f, 41f);
			UIPlayerNick.Create(uINode, friend.Nick + ".nickname", rect, friend, nickStyle);
		}
		// Sizes the draggable content to its children so the drag range matches the number of
		// friends.
		m_FriendsList.Movable.ApplyBoundChildRectToSelf();
	}

	private static MenuLobby Create(GameID _GameID, MultiviewSlot _Slot, bool _Switch)
	{
		// Maps each supported game to its lobby subclass; any other GameID yields null.
		switch (_GameID)
		{
		case GameID.ROULETTE:
			return MenuUtils.CreateAndAttachView<MenuLobbyRoulette>(_Slot, _Switch);
		case GameID.BLACKJACK:
			return MenuUtils.CreateAndAttachView<MenuLobbyBlackjack>(_Slot, _Switch);
		case GameID.POKER:
			return MenuUtils.CreateAndAttachView<MenuLobbyTexas>(_Slot, _Switch);
		case GameID.OMAHA:
			return MenuUtils.CreateAndAttachView<MenuLobbyOmaha>(_Slot, _Switch);
		case GameID.TCPOKER:
			return MenuUtils.CreateAndAttachView<MenuLobbyThreeCardPoker>(_Slot, _Switch);
		case GameID.SBPOKER:
			return MenuUtils.CreateAndAttachView<MenuLobbySBPoker>(_Slot, _Switch);
		case GameID.BACCARAT:
			return MenuUtils.CreateAndAttachView<MenuLobbyBaccarat>(_Slot, _Switch);
		case GameID.SLOTS:
			return MenuUtils.CreateAndAttachView<MenuLobbySlots>(_Slot, _Switch);
		default:
			return null;
		}
	}

	private void OnCurrentGameChanged(GameID _GameID)
	{
		// Reopens the lobby for the new game in this view's slot without switching focus, and only
		// when the controller shows a different game.
		if (Controller != null && Controller.GameID != _GameID)
		{
			Instantiate(null, false, Slot);
		}
	}

	protected virtual void Initialize(PlayerInfo _SelectedFriend, bool _Switch)
	{
		CreateBackground();
		float listHeight = 450f;
		float topBandHeight = 60f;
		UINode uINode = this;
		Vector2 zero = Vector2.zero;
		// With multiview on, content goes into a clipping node, and zero offsets children by the
		// negated clip position so they keep lobby coordinates.
		if (Account.instance.EnableMultiview)
		{
			uINode = UINode.Create(this, "clip_node", UICamera.ScreenRectOffset.Add(RectInLCS));
			uINode.EnableAttribute(UIAttributeClipping.ID);
			zero = -uINode.Rect.position;
		}
		// The list is centred between the 60-unit top band and the control panel. Example: height
		// 768 gives y = 60 + (768−145−60−450)/2 = 116.5.
		m_TableList = UITableList.Create(uINode, "table_list", new Rect(zero.x, zero.y + topBandHeight + (RectInLCS.height - CONTROL_PANEL_HEIGHT - topBandHeight - listHeight) * 0.5f, RectInLCS.width, listHeight), Controller);
		TouchOffset = UICamera.ScreenRectOffset;
		m_TableList.TouchOffset = UICamera.ScreenRectOffset;
		m_TableList.TablesView.TouchOffset = UICamera.ScreenRectOffset;
		// Passes Instantiate as the controller's callback.
		Controller.Init(Slot, _SelectedFriend, Instantiate);
		Controller.TableDisplays.Add(this);
		Controller.TableFilters.Add(this);
		CreateControl();
		CreateFilterPanel();
		// The loader is always created but starts loading only when this view is being switched
		// to; Select repeats that later.
		m_TablesLoader = UITablesLoader.Create(this, "loader", UICamera.ScreenRect, Controller.SearchTableString, m_TableList, Controller, ChangeCategoryType);
		if (_Switch)
		{
			m_TablesLoader.Initialize();
		}
	}

	private void Select(PlayerInfo _SelectedFriend, bool _Switch)
	{
		// Reinitialises the controller for a reused lobby, reloads the tables when switching, then
		// pushes the controller's values.
		Controller.Init(Slot, _SelectedFriend, Instantiate);
		if (_Switch && ExtensionUINode.IsNotNULL(m_TablesLoader))
		{
			m_TablesLoader.Initialize();
		}
		Controller.PushValues();
	}

	protected virtual void CreateBackground()
	{
		UIUtils.CreateBackground(this, UIUtils.EBackroundType.Lobby);
	}

	protected abstract void CreateFilterPanel(UINode _Panel);

	private void CreateFilterPanel()
	{
		// The 82-tall bar, minus the frame padding, holds two sub-panels with the same rect to the
		// right of the popup button; SwitchDisplayFriend shows one at a time.
		m_FilterPanel = UINode.Create(this, "filter_panel", new Rect(0f, 0f, UICamera.width, UICamera.height));
		UIStyle frameStyle = UIRender.GetStyle("button_frame_shadow");
		Rect backgroundRect = frameStyle.Padding.Remove(new Rect(0f, 0f, UICamera.width, 82f));
		UIImage.Create(m_FilterPanel, "background", backgroundRect, UIRender.GetStyle("lobby_panel_spot"));
		UIImage.Create(m_FilterPanel, "tile", backgroundRect, UIRender.GetStyle("button_tile_2"));
		m_CommonFilterPanel = UINode.Create(m_FilterPanel, "common_filter_panel", new RectOffs(POPUP_BUTTON_WIDTH, 0f, 0f, 0f).Add(backgroundRect));
		// The subclass fills the common panel through the abstract overload.
		CreateFilterPanel(m_CommonFilterPanel);
		m_FriendsFilterPanel = UINode.Create(m_FilterPanel, "friends_filter_panel", new RectOffs(POPUP_BUTTON_WIDTH, 0f, 0f, 0f).Add(backgroundRect));
		CreateFriendFilterMenu(m_FriendsFilterPanel);
		UIUtils.CreateVertBorderSeparator(m_FilterPanel, new Rect(backgroundRect.x + POPUP_BUTTON_WIDTH, backgroundRect.y, SEPARATOR_WIDTH, backgroundRect.height));
		UIResizableNode.Create(m_FilterPanel, "ResizableNode", backgroundRect, delegate(UINode _Node)
		{
			UIFrame.Create(_Node, "frame", frameStyle.AddPaddingToRect(_Node.RectInLCS), frameStyle);
		});
		UIPopupButtons popupButtons = UIPopupButtons.Create(m_FilterPanel, "popup_buttons", (UINode _Group, Action _Action) => UIButton.Create(_Group, "main_button", new Rect(backgroundRect.x, backgroundRect.y, POPUP_BUTTON_WIDTH, backgroundRect.height), string.Empty, UIRender.GetStyle("game_panel_popup_buttons"), _Action, UIButtonHoverModificator.AppearingEffect), delegate(UINode _Group)
		{
			UINode icon = UIImage.Create(_Group, "icon", new Rect(backgroundRect.x, backgroundRect.y + 20f, POPUP_BUTTON_WIDTH, backgroundRect.height), UIRender.GetStyle("game_menu_icon"));
			icon.IgnoreEvents = true;
			return icon;
		}, Slot, null, backgroundRect.y, true);
		// The badge sits just inside the right edge of the popup button, and its count and major
		// or minor state come from the popup buttons.
		UIBadge.Create(m_FilterPanel, "panel_count_store", new Vector2(backgroundRect.x + POPUP_BUTTON_WIDTH - 3f, 21f), popupButtons.GetFullBadgeCount, () => (!popupButtons.IsMinorBadge()) ? UIBadge.StateType.MAJOR : UIBadge.StateType.MINOR, TextAnchor.MiddleRight, null, null, 0.8f, 0.2f);
	}

	private void CreateFriendFilterMenu(UINode _Panel)
	{
		UIImage.Create(_Panel, "logo_image", new Rect(0f, 0f, 200f, _Panel.RectInLCS.height), LogoStyle, false);
		UIUtils.CreateVertBorderSeparator(_Panel, new Rect(200f, 0f, SEPARATOR_WIDTH, _Panel.RectInLCS.height));
		// Two titles share the panel, one following the current table and one the next, and each
		// fades by its own table's distance from centre.
		UILobbyFriendsTitle.Create(_Panel, "friends_title_curr", _Panel.RectInLCS, () => m_TableList.CurrentTable);
		UILobbyFriendsTitle.Create(_Panel, "friends_title_prev", _Panel.RectInLCS, () => m_TableList.NextTable);
		CreateBackButton(_Panel, new Rect(_Panel.RectInLCS.width - 200f, 0f, 200f, _Panel.RectInLCS.height));
		UIUtils.CreateVertBorderSeparator(_Panel, new Rect(_Panel.RectInLCS.width - 200f - SEPARATOR_WIDTH, 0f, SEPARATOR_WIDTH, _Panel.RectInLCS.height));
	}

	protected virtual void UpdateValuesToDefault()
	{
		Controller.UpdateValuesToDefault();
	}

	private void ToggleFriendsTables(bool _Value)
	{
		// If the controller refuses the change, the toggle is forced off. A null controller leaves
		// the toggle untouched.
		if (Controller != null && !Controller.UpdateShowFriend(_Value, true))
		{
			m_ToggleFriend.Toggled = false;
		}
	}

	protected UIButton GetFilterButton(Enum _ButtonType)
	{
		UIButton value;
		// Returns null for a type that was never registered.
		return (!m_Buttons.TryGetValue(_ButtonType, out value)) ? null : value;
	}

	protected void SetFilterButton(Enum _ButtonType, UIButton _Button)
	{
		m_Buttons[_ButtonType] = _Button;
	}

	/// <summary>
	/// Enumerates lazily and skips null or destroyed buttons.
	/// </summary>
	protected IEnumerable<UIButton> GetAllFilterButtons()
	{
		foreach (KeyValuePair<Enum, UIButton> btn in m_Buttons)
		{
			if (ExtensionUINode.IsNotNULL(btn.Value))
			{
				yield return btn.Value;
			}
		}
	}

	private void CreateControl()
	{
		m_ControlPanel = UINode.Create(this, "control_panel", new Rect(0f, RectInLCS.height - CONTROL_PANEL_HEIGHT, RectInLCS.width, CONTROL_PANEL_HEIGHT));
		UIStyle frameStyle = UIRender.GetStyle("button_frame_shadow");
		RectOffset padding = frameStyle.Padding;
		// The background is 133 tall minus the frame's vertical padding, inside the 145-tall
		// panel.
		Rect backgroundRect = new Rect(padding.left, padding.top, m_ControlPanel.RectInLCS.width - (float)padding.horizontal, (float)(133 - padding.vertical));
		UIImage.Create(m_ControlPanel, "background", backgroundRect, UIRender.GetStyle("lobby_panel_spot")).IgnoreEvents = true;
		UIImage.Create(m_ControlPanel, "tile", backgroundRect, UIRender.GetStyle("button_tile_2")).IgnoreEvents = true;
		Rect playerInfoRect = new Rect(21f, 16f, 214f, 91f);
		Rect profileButtonRect = new RectOffset(5, 5, 5, 5).Add(playerInfoRect);
		UIButton.Create(m_ControlPanel, "profile_button", profileButtonRect, string.Empty, UIRender.GetStyle("lobby_control_button_tablesforme"), delegate
		{
			// The profile button always leaves friends mode and resets the controller's filter
			// values.
			ToggleFriendsTables(false);
			UpdateValuesToDefault();
		}, UIButtonHoverModificator.AppearingEffect);
		UINode uINode = UINode.Create(m_ControlPanel, "avatar", new Rect(0f, 0f, m_ControlPanel.RectInLCS.width, m_ControlPanel.RectInLCS.height));
		// This overlay ignores events so clicks reach the profile button underneath.
		uINode.IgnoreEvents = true;
		UIPlayerProfileLite.Create(uINode, "player_info", playerInfoRect, Account.instance.Info, PlayerInfo.PropertyFlag.Nick | PlayerInfo.PropertyFlag.Amount | PlayerInfo.PropertyFlag.Coins);
		UIStyle style = UIRender.GetStyle("lobby_control_separator");
		float separatorWidth = style.SpriteSize.width;
		float friendsX = CONTROL_PANEL_PROFILE_WIDTH + separatorWidth;
		// The friends area runs from just after the profile separator to the friends button.
		// Example: panel width 1024 and a 4-wide separator sprite give x 244 and width 630.
		Rect rect = new Rect(friendsX, 0f, m_ControlPanel.Rect.width - friendsX - CONTROL_PANEL_FRIENDS_BUTTON_WIDTH, CONTROL_PANEL_HEIGHT);
		m_FriendsNode = UINode.Create(m_ControlPanel, "friends_node", rect);
		// Drags horizontally only, and clipping hides avatars outside the area.
		m_FriendsList = UIDraggable.Create(m_FriendsNode, "friends_draggable", m_FriendsNode.RectInLCS, new Vector2(1f, 0f), UIDraggable.DraggableBehavior.None);
		m_FriendsList.EnableAttribute(UIAttributeClipping.ID);
		// Starts in the controller's current ShowFriends state and routes changes through
		// ToggleFriendsTables.
		m_ToggleFriend = UIToggle.Create(m_ControlPanel, "lobby_control_friends_toggle", new Rect(m_ControlPanel.RectInLCS.width - CONTROL_PANEL_FRIENDS_BUTTON_WIDTH, 9f, 140f, 108f), Controller.ShowFriends, string.Empty, true, UIRender.GetStyle("lobby_control_friends_button"), ToggleFriendsTables, UIButtonHoverModificator.AppearingEffect);
		m_ToggleFriendLabel = UIText.Create(m_ControlPanel, "control_friends_label", new Rect(m_ControlPanel.RectInLCS.width - CONTROL_PANEL_FRIENDS_BUTTON_WIDTH, 114f, 140f, 29f), (!Controller.ShowFriends) ? Language.Get("LOBBY_FRIENDS") : Language.Get("LOBBY_ALL"), UIRender.GetStyle("lobby_control_panel_tips"));
		UIText.Create(m_ControlPanel, "control_tables_for_you_label", new Rect(13f, 114f, 231f, 29f), TableForYouString, UIRender.GetStyle("lobby_control_panel_tips"));
		m_BetsLabel = UIText.Create(m_ControlPanel, "control_table_bets_label", new Rect(m_ControlPanel.RectInLCS.center.x - 45f, 114f, 200f, 29f), BuyInWheelTitle, UIRender.GetStyle("lobby_control_panel_tips"));
		UIImage.Create(m_ControlPanel, "lobby_control_spearator_1", new Rect(CONTROL_PANEL_PROFILE_WIDTH, 9f, separatorWidth, 106f), style);
		UIImage.Create(m_ControlPanel, "lobby_control_spearator_2", new Rect(m_ControlPanel.RectInLCS.width - CONTROL_PANEL_FRIENDS_BUTTON_WIDTH, 9f, separatorWidth, 106f), style);
		UIResizableNode.Create(m_ControlPanel, "ResizableNode", backgroundRect, delegate(UINode _Node)
		{
			UIFrame.Create(_Node, "frame", frameStyle.AddPaddingToRect(_Node.RectInLCS), frameStyle);
		});
		// The subclass builds its wheel last; BetsWheel is expected to return it afterwards.
		CreateWheel(m_ControlPanel);
	}

	protected void CreateBackButton(UINode _Parent, Rect _Rect)
	{
		// Without multiview this is a back button to the main menu; with multiview it is a screens
		// button.
		if (!Account.instance.EnableMultiview)
		{
			UIButton.Create(_Parent, "menu_panel_back_button", _Rect, Language.Get("GENERAL_BACK").ToUpperInvariant(), UIRender.GetStyle("lobby_menu_panel_label_bold"), MenuMain.Instantiate, UIButtonHoverModificator.AppearingEffect);
		}
		else
		{
			UIMultiviewButton.Create(_Parent, "menu_panel_button_screens", _Rect, UIRender.GetStyle("screens_button"), UIButtonHoverModificator.AppearingEffect, false, false);
		}
	}

	protected abstract void CreateWheel(UINode _ParentNode);

	protected abstract void ChangeCategoryType(bool _IsProCategory);

	private static MultiviewSlot GetSlot(MultiviewSlot _Slot)
	{
		MultiviewSlot result = MultiviewSlot.BOTTOM_RIGHT;
		// A nonzero slot is used as given. The zero value falls back to BOTTOM_RIGHT, or to
		// BOTTOM_LEFT in Mode2 when the right slot already holds a table.
		if (_Slot != 0)
		{
			result = _Slot;
		}
		else if (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2 && MenuUtils.IsTable(MultiviewManager.Instance.GetViewInSlot(result)))
		{
			result = MultiviewSlot.BOTTOM_LEFT;
		}
		return result;
	}
}
