/*
 * Lays out the HD main menu: a left column for profile and friends, a central dock holding the
 * table grid, and a right column with the play-now, online-counter, tournament and mini buttons.
 * The lobby controller is a component picked by the account's current game. UpdateLobby removes
 * the table list, grid and loader, swaps the controller, rebuilds all three against the new
 * controller, and records the game it built for. Game-change handlers are attached only while the
 * menu is enabled. DoEnable compares the recorded game with the current one to catch any change it
 * missed while disabled.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class MenuMainHD : MenuMain, IUILobbyView
{
	/// <summary>
	/// Table grid placed in the central dock. UpdateLobby removes and recreates it, and its world
	/// rect is what LobbyCenterRect reports.
	/// </summary>
	UINode m_CenterNode;
	UITableList m_TableList;
	UILobbyController m_LobbyController;
	/// <summary>
	/// Parent node for the table list and the tables loader. OnCreateMenu creates it once, and it
	/// stays in place across lobby rebuilds.
	/// </summary>
	UINode m_TableListNode;

	UITablesLoader m_TablesLoader;

	private UITournamentButtonSmall m_TournamentButton;

	//============================================================================//
	#region proportions

	private float ColumnMargin { get { return 25.0f; } }
	/// <summary>
	/// Top edge shared by all columns, measured 426 units up from the screen bottom; with a camera
	/// height of 768 it is 342.
	/// </summary>
	private float MenuOffset { get { return UICamera.height - 426.0f; } }
	private float LeftColumnWidth { get { return FriendSize * 3.0f; } }
	private float RightColumnWidth { get { return 245.0f; } }
	private float PlayNowButtonHeight { get { return 125.0f; } }
	private int MiniButtonsMargin { get { return 10; } }
	private float MiniButtonsOffset { get { return MiniButtonsMargin * 2; } }

	private float MaxTableWidth { get { return 500.0f; } }

	protected override float FriendSize { get { return 74.0f; } }
	protected override UnityEngine.Rect ProfileRect { get { return new UnityEngine.Rect(ColumnMargin, MenuOffset, LeftColumnWidth, FriendSize); } }
	protected override UnityEngine.Vector2 FriendsOffset { get { return new UnityEngine.Vector2(ColumnMargin, MenuOffset + FriendSize + 5.0f); } }

	protected override UnityEngine.Rect SaleBannerRect { get { return CentralDockRect; } }

	/// <summary>
	/// Spans from the left column to the right column, with a double margin on each side, down to
	/// one margin above the bottom; with a width of 1024 and FriendSize 74, xMin is 50 + 222 = 272
	/// and xMax is 1024 - (50 + 245) = 729.
	/// </summary>
	private UnityEngine.Rect CentralDockRect
	{ get { return UnityEngine.Rect.MinMaxRect(ColumnMargin * 2.0f + LeftColumnWidth, MenuOffset, UICamera.width - (ColumnMargin * 2.0f + RightColumnWidth), UICamera.height - ColumnMargin); } }

	protected override UnityEngine.Vector2 TooltipPointer
	{
		get
		{
			// Points at the mini-button container's x, lifted a quarter of its height and lowered
			// by its margin.
			return new UnityEngine.Vector2(m_MiniButtonsContainer.transform.localPosition.x,
				m_MiniButtonsContainer.transform.localPosition.y + (m_MiniButtonsContainer.RectInLCS.height) * 0.25f - m_MiniButtonsContainer.Margin);
		}
	}

	/// <summary>
	/// Null until UpdateLobby has built the grid.
	/// </summary>
	protected override Rect? LobbyCenterRect { get { return m_CenterNode.IsNotNULL() ? m_CenterNode.RectInWCS : null; } }

	protected override Rect? LobbyButtonRect { get { return m_TournamentButton.IsNotNULL() ? m_TournamentButton.RectInWCS : null; } }

	#endregion
	//============================================================================//
	#region private UI properties

	private UIStyle PlayNowButtonIcon
	{
		get
		{
			// Games not listed below get no icon style.
			switch (Account.instance.CurrentGame)
			{
				case GameID.POKER: return UIRender.GetStyle("poker_button_play_now_icon_hd");
				case GameID.OMAHA: return UIRender.GetStyle("omaha_button_play_now_icon_hd");
				case GameID.BLACKJACK: return UIRender.GetStyle("blackjack_button_play_now_icon_hd");
				case GameID.ROULETTE: return UIRender.GetStyle("button_play_now_icon_hd");
				case GameID.BACCARAT: return UIRender.GetStyle("baccarat_button_play_now_icon_hd");
				case GameID.TCPOKER: return UIRender.GetStyle("tcpoker_button_play_now_icon_hd");
				case GameID.SBPOKER: return UIRender.GetStyle("sbpoker_button_play_now_icon_hd");
				case GameID.SLOTS: return UIRender.GetStyle("slots_button_play_now_icon_hd");

				default: return null;
			}
		}
	}

	#endregion
	//============================================================================//
	public UILobbyController Controller { get { if (m_LobbyController == null) { UpdateLobbyController(); } return m_LobbyController; } }

	/// <summary>
	/// Game the lobby was last built for. INVALID means no build has happened yet, so DoEnable
	/// skips its rebuild on the first enable and leaves it to OnCreateMenu.
	/// </summary>
	private GameID m_GameID = GameID.INVALID;

	//============================================================================//

	protected override void DoEnable()
	{
		base.DoEnable();

		Account.instance.CurrentGameChanged += OnCurrentGameChanged;
		if (UIGameSelector.Instance.IsNotNULL())
		{
			UIGameSelector.Instance.OnGameChanged += OnGameChanged;
		}

		// A different, valid game means the current game changed while the handlers were detached,
		// so the lobby is rebuilt for the new game.
		if (m_GameID != Account.instance.CurrentGame && m_GameID != GameID.INVALID)
		{
			UpdateLobby(Controller.SelectedPlayer);

			if (UIGameSelector.Instance.IsNotNULL())
			{
				// Pushes the new game to the right-column buttons, as the selector event would
				// have done.
				OnGameChanged(Account.instance.CurrentGame);
			}
		}
	}

	/// <summary>
	/// Detaches both handlers; a game change that happens while the menu is disabled is picked up
	/// later by the check in DoEnable.
	/// </summary>
	protected override void DoDisable()
	{
		base.DoDisable();

		Account.instance.CurrentGameChanged -= OnCurrentGameChanged;
		if (UIGameSelector.Instance.IsNotNULL())
		{
			UIGameSelector.Instance.OnGameChanged -= OnGameChanged;
		}
	}

	private void CreateRightColumnButtons()
	{
		string playNowText = Language.Get("MAIN_PLAY_NOW");
		// Top of the right column: x = width - 270, height 125.
		m_PlayNowButton = UICasinoButton.Create(m_MenuContentNode, "button_playnow",
			new UnityEngine.Rect(UICamera.width - (RightColumnWidth + ColumnMargin), MenuOffset, RightColumnWidth, PlayNowButtonHeight),
			(UINode _Container, int _Number, Action _Action) =>
			{
				// Index 0 builds the default play-now button with the HD style; any other index
				// builds the custom casino-styled variant. Both share the text, the icon and the
				// action.
				if (_Number == 0)
				{
					return UICasinoButton.CreateDefaultButton(_Container, _Container.RectInLCS, playNowText, PlayNowButtonIcon, UIRender.GetStyle("play_now_button_hd"), _Action);
				}
				else
				{
					return UICasinoButton.CreateCustomButton(_Container, _Container.RectInLCS, playNowText, PlayNowButtonIcon, UIRender.GetStyle("casino_playnow_button_hd"), _Action);
				}
			}, UICasinoButton.SelectDefault, PlayNow);

		// Sits 22 units above the column top, 20 units tall.
		m_OnlineCounter = UIOnlineCounter.Create(m_MenuContentNode, "player_online_counter",
			new UnityEngine.Rect(UICamera.width - (RightColumnWidth + ColumnMargin), MenuOffset - 22.0f, RightColumnWidth, 20.0f), null);

		// Tournament
		m_TournamentButton = UITournamentButtonSmall.Create(m_MenuContentNode, "tounament_button",
			new Rect(UICamera.width - RightColumnWidth - ColumnMargin, MenuOffset + MiniButtonsOffset + PlayNowButtonHeight, RightColumnWidth, PlayNowButtonHeight));

		// With the current constants: y = MenuOffset + (125 + 20) * 2 - 10 = MenuOffset + 280,
		// width 255, height 122.5 + 20 = 142.5, and each button (245 - 20) / 2 = 112.5 wide.
		m_MiniButtonsContainer = UISingleRowMiniButtons.Create(m_MenuContentNode, "mini_buttons",
			new Rect(UICamera.width - RightColumnWidth - ColumnMargin - 5.0f, MenuOffset + (PlayNowButtonHeight + MiniButtonsOffset) * 2.0f - MiniButtonsMargin, RightColumnWidth + 10.0f, RightColumnWidth / 2.0f + MiniButtonsMargin * 2),
			(RightColumnWidth - MiniButtonsMargin * 2) / 2.0f, MiniButtonsMargin);
	}

	private void OnCurrentGameChanged(GameID _GameID)
	{
		// The selected player is taken from the old controller before UpdateLobby replaces it.
		UpdateLobby(Controller.SelectedPlayer);
	}

	private void OnGameChanged(GameID _GameID)
	{
		if (m_PlayNowButton.IsNotNULL())
		{
			m_PlayNowButton.ChangeGame(_GameID, false);
		}

		if (m_TournamentButton.IsNotNULL())
		{
			m_TournamentButton.ChangeGame(_GameID);
		}

		if (m_MiniButtonsContainer.IsNotNULL())
		{
			m_MiniButtonsContainer.ChangeGame(_GameID);
			// The tournaments mini button is revealed only when the new game has unread tournament
			// items.
			if (TournamentManager.Instance.GetUnreadCount(_GameID) > 0)
			{
				m_MiniButtonsContainer.ShowButton(MiniButtonType.Tournaments);
			}
		}
	}

	private void UpdateLobbyController()
	{
		if (m_LobbyController != null)
		{
			// Destroys the old controller component first, so the GameObject never carries two
			// controllers at once.
			Destroy(m_LobbyController);
		}

		switch (Account.instance.CurrentGame)
		{
			// Poker and Omaha share one controller type, which Init tells apart by game id.
			case GameID.POKER:
			case GameID.OMAHA:
				UILobbyControllerGarbetia garbetia = gameObject.AddComponent<UILobbyControllerGarbetia>();
				if (garbetia != null)
				{
					garbetia.Init(Account.instance.CurrentGame);
				}
				m_LobbyController = garbetia;
				break;
			case GameID.BLACKJACK:
				m_LobbyController = gameObject.AddComponent<UILobbyControllerBlackjack>();
				break;
			case GameID.ROULETTE:
				m_LobbyController = gameObject.AddComponent<UILobbyControllerRoulettist>();
				break;
			case GameID.BACCARAT:
				m_LobbyController = gameObject.AddComponent<UILobbyControllerBaccarat>();
				break;
			case GameID.TCPOKER:
				m_LobbyController = gameObject.AddComponent<UILobbyControllerThreeCardPoker>();
				break;
			case GameID.SBPOKER:
				m_LobbyController = gameObject.AddComponent<UILobbyControllerSBPoker>();
				break;
			case GameID.SLOTS:
				m_LobbyController = gameObject.AddComponent<UILobbyControllerSlots>();
				break;
			default:
				// An unknown game leaves no controller, and Controller then returns null.
				m_LobbyController = null;
				break;
		}
	}

	protected override void Select(PlayerInfo _Selected)
	{
		base.Select(_Selected);

		// Re-initialises the controller for the newly selected player and pushes its values to the
		// views.
		Controller.Init(Slot, _Selected, MenuMain.Instantiate);
		Controller.PushValues();
	}

	protected override void OnCreateMenu(PlayerInfo _Selected)
	{
		base.OnCreateMenu(_Selected);

		// Table area runs from the bottom of the menu bar down to the top of the columns.
		float height = MenuOffset - MenuBarHD.ViewHeight;

		UnityEngine.Rect contentRect = new UnityEngine.Rect(0.0f, MenuBarHD.ViewHeight, UICamera.width, height);

		m_TableListNode = UINode.Create(m_MenuContentNode, "table_list", contentRect);

		// Runs after m_TableListNode exists, because UpdateLobby parents the loader and the list
		// to that node.
		UpdateLobby(_Selected);

		CreateRightColumnButtons();
	}

	private void UpdateLobby(PlayerInfo _Selected)
	{
		// Removes the previous game's widgets first, so the rebuild below does not leave
		// duplicates.
		if (m_TableList.IsNotNULL())
		{
			m_TableList.Remove();
		}

		if (m_CenterNode.IsNotNULL())
		{
			m_CenterNode.Remove();
		}

		if (m_TablesLoader.IsNotNULL())
		{
			m_TablesLoader.Remove();
		}

		UpdateLobbyController();

		// Recorded for the game-change check in DoEnable.
		m_GameID = Account.instance.CurrentGame;

		float height = MenuOffset - MenuBarHD.ViewHeight;

		// Room left between the two columns after four margins, capped by MaxTableWidth below;
		// with a width of 1024: 1024 - 222 - 245 - 100 = 457, so min(457, 500) = 457.
		float maxTableListWidth = UICamera.width - LeftColumnWidth - RightColumnWidth - ColumnMargin * 4.0f;
		m_TablesLoader = UITablesLoader.Create(this, "loader", RectInLCS, Controller.SearchTableString,
			m_TableListNode, Controller, ChangeCategoryType);
		// The loader is initialised before the table list is created.
		m_TablesLoader.Initialize();
		m_TableList = UITableList.Create(m_TableListNode, "table_list", m_TableListNode.RectInLCS,
			Controller, UnityEngine.Mathf.Min(maxTableListWidth, MaxTableWidth), height);

		m_CenterNode = UITableGridTabs.Create(m_MenuContentNode, "table_grid", CentralDockRect, Controller);

		// The controller is initialised only after every view is attached, so PushValues reaches
		// the new widgets.
		Controller.Init(Slot, _Selected, MenuMain.Instantiate);

		Controller.PushValues();
	}

	protected override void CreateSignInTooltip(String _TooltipMessageID)
	{
		m_Tooltip = UITooltip.Create(m_TooltipNode, "tooltip", TooltipPointer,
			Language.Get("MAIN_SIGN_IN_TOOLTIP_TITLE"), UITooltip.TooltipType.RIGHT, UITooltip.Text(Language.Get(_TooltipMessageID)));
	}

	void ChangeCategoryType(bool _IsProCategory)
	{
		// A pro category forces the HD suffix attribute on this menu; leaving it removes that
		// attribute by id.
		if (_IsProCategory)
		{
			EnableAttribute(new UIAttributeForceSuffix(this, UISuffix.HD));
		}
		else
		{
			DisableAttribute(UIAttributeForceSuffix.ID);
		}
	}
}
