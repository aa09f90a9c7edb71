/*
 * Shared poker lobby that builds either a buy-in wheel or a plain buy-in label, the filter buttons
 * and a pro-category panel, and keeps them in step with a UILobbyControllerGarbetia. Initialize
 * creates the controller, registers this object as a table filter and pushes values, while each
 * filter button's callback sends the user's choice back to the controller. Subclasses supply
 * GameID and the common filter layout, built from the CreateButton helpers. VIP availability
 * changes come from VipManager and are applied at once when the object is active, or deferred
 * until the next enable.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class MenuLobbyPoker : MenuLobby, IUIPokerTableFilter {
	private const float PROFILE_WIDTH = 244.0f;
	protected const float SPACING = SEPARATOR_WIDTH;
	protected const float BACK_BUTTON_WIDTH = 200.0f;
	/// <summary>
	/// Read from the account in CreateWheel; Simple gets only m_SimpleTypeLabel, other types only
	/// m_BuyInWheel, and later methods check this before touching either.
	/// </summary>
	private PokerDeskSelectionType m_DeskSelectionType;
	private UILobbyControllerGarbetia m_LobbyController = null;
	private UIPokerBuyInWheel m_BuyInWheel = null;
	private UIText m_SimpleTypeLabel = null;
	/// <summary>
	/// Set only by CreatePanelPro; SelectTable writes the rake rule into it.
	/// </summary>
	private UIText m_Rule = null;
	/// <summary>
	/// Marks a pending VIP update; SetVipDirty sets it and UpdateVip clears it, so it stays set
	/// only while the object is inactive.
	/// </summary>
	private bool m_IsDirtyVip;

	protected abstract GameID GameID { get; }
	protected abstract void CreatePanelCommon();
	protected MenuLobbyPoker() { }

	//--------------------------------------------------------------------------
	// Return a controller
	//--------------------------------------------------------------------------
	public override UILobbyController Controller {
		get { return m_LobbyController; }
	}

	//--------------------------------------------------------------------------
	// Return a wheel
	//--------------------------------------------------------------------------
	protected override UIBuyInWheelLobby BetsWheel {
		get { return m_BuyInWheel; }
	}

	//--------------------------------------------------------------------------
	// Return Settings
	//--------------------------------------------------------------------------
	protected virtual PokerSettings Settings {
		// Fetched from GameSettings on every access, keyed by the subclass's GameID.
		get { return GameSettings.Get<PokerSettings>(GameID); }
	}

	//--------------------------------------------------------------------------
	// Create a controller
	//--------------------------------------------------------------------------
	protected override void Initialize(PlayerInfo _SelectedFriend, bool _Switch) {
		// Built before base.Initialize so this class's overrides reached during base setup
		// (CreateWheel passes m_LobbyController to the wheel, UpdateValuesToDefault reads
		// Controller.IsPro) see a live controller.
		m_LobbyController = gameObject.AddComponent<UILobbyControllerGarbetia>();
		m_LobbyController.Init(GameID);

		base.Initialize(_SelectedFriend, _Switch);

		// Controller of Filters
		m_LobbyController.PokerTableFilters.Add(this);
		// Registration comes first, so this object is already in the filter list when values are
		// pushed.
		m_LobbyController.PushValues();
	}

	protected override void CreateFilterPanel(UINode _Panel) { }

	//--------------------------------------------------------------------------
	// Create a buy-in wheel
	//--------------------------------------------------------------------------
	protected override void CreateWheel(UINode _ParentNode) {
		// Buy-in wheel
		m_DeskSelectionType = Account.instance.Info.PokerDesksSelectionType;
		// The Simple label starts right of the 244-wide profile area and leaves 150 on the right;
		// a 1000-wide parent gives a 606-wide label.
		if (m_DeskSelectionType == PokerDeskSelectionType.Simple) {
			m_SimpleTypeLabel = UIText.Create(_ParentNode, "no_online_friends_label", new Rect(PROFILE_WIDTH, 0.0f, _ParentNode.Rect.width - PROFILE_WIDTH - 150.0f, 145.0f), string.Empty, UIRender.GetStyle("lobby_control_panel_simple_type"));
		} else {
			m_BuyInWheel = UIPokerBuyInWheel.Create(_ParentNode, "lobby_wheel", new Rect(55.0f, -5.0f, _ParentNode.RectInLCS.width, 145.0f), m_LobbyController, m_DeskSelectionType, AppConfig.IS_HD, GameID);
		}
	}

	//--------------------------------------------------------------------------
	// Update default values
	//--------------------------------------------------------------------------
	protected override void UpdateValuesToDefault() {
		base.UpdateValuesToDefault();

		// The pro panel has no seat, speed or table filters, so there is nothing to reset.
		if (Controller.IsPro) {
			return;
		}

		// Filters
		UISelectButton seatsButton = GetFilterButton(UILobbyControllerGarbetia.FilterButtonType.Seats) as UISelectButton;
		if (seatsButton.IsNotNULL()) {
			seatsButton.CurrentState = (int)Settings.TableSeats;
		}

		UISelectButton speedButton = GetFilterButton(UILobbyControllerGarbetia.FilterButtonType.Speed) as UISelectButton;
		if (speedButton.IsNotNULL()) {
			speedButton.CurrentState = (int)Settings.TableSpeed;
		}

		UISelectButton fullTablesButton = GetFilterButton(UILobbyControllerGarbetia.FilterButtonType.FullTables) as UISelectButton;
		if (fullTablesButton.IsNotNULL()) {
			fullTablesButton.CurrentState = Settings.ShowFullTables ? (int)ShowHideMode.Show : (int)ShowHideMode.Hide;
		}

		// The fourth filter slot holds the VIP button when SUPPORT_VIP is on and the empty-tables
		// button otherwise, matching the layout MenuLobbyTexas builds; its state comes from
		// TableVIP or ShowEmptyTables accordingly.
		UISelectButton emptyTablesButton = GetFilterButton(AppConfig.SUPPORT_VIP ? UILobbyControllerGarbetia.FilterButtonType.VIPTables : UILobbyControllerGarbetia.FilterButtonType.EmptyTables) as UISelectButton;
		if (emptyTablesButton.IsNotNULL()) {
			emptyTablesButton.CurrentState = AppConfig.SUPPORT_VIP ? (int)Settings.TableVIP : Settings.ShowEmptyTables ? (int)ShowHideMode.Show : (int)ShowHideMode.Hide;
		}
	}

	//--------------------------------------------------------------------------
	// Change category type [NON-PRO, PRO]
	//--------------------------------------------------------------------------
	protected override void ChangeCategoryType(bool _IsProCategory) {
		// Attributes
		if (_IsProCategory) {
			// Pro forces the Pro suffix attribute; leaving pro removes it by its ID.
			EnableAttribute(new UIAttributeForceSuffix(this, UISuffix.Pro));
		} else {
			DisableAttribute(UIAttributeForceSuffix.ID);
		}

		// The panel is emptied and rebuilt for the new category; without a panel only the
		// attribute changes.
		if (m_CommonFilterPanel.IsNotNULL()) {
			m_CommonFilterPanel.RemoveAllNodes();

			// Filters
			if (_IsProCategory) {
				CreatePanelPro();
			} else {
				CreatePanelCommon();
			}
		}
	}

	//--------------------------------------------------------------------------
	// Create a panel for pros
	//--------------------------------------------------------------------------
	protected void CreatePanelPro() {
		// Three parts across the panel: a 200-wide label, the rules text, and a 200-wide back
		// button, with a separator between each pair.
		Rect rect = m_CommonFilterPanel.RectInLCS;
		const float PART_WIDTH = 200.0f;

		UIText.Create(m_CommonFilterPanel, "pro_table", new Rect(0.0f, 0.0f, PART_WIDTH, rect.height), Language.Get("LOBBY_POKER_MENU_PRO"), UIRender.GetStyle("lobby_menu_panel_label_bold"));
		UIUtils.CreateVertBorderSeparator(m_CommonFilterPanel, new Rect(PART_WIDTH, 0.0f, SPACING, rect.height));

		// With a 1000-wide panel the text runs from 200 + SPACING to 800 - SPACING, i.e. 600 minus
		// two spacings wide.
		m_Rule = UIText.Create(m_CommonFilterPanel, "table_rules_text", new Rect(PART_WIDTH + SPACING, 0.0f, rect.width - 2.0f * PART_WIDTH - 2.0f * SPACING, rect.height), string.Empty, UIRender.GetStyle("lobby_blackjack_rules"));

		CreateBackButton(m_CommonFilterPanel, new Rect(rect.width - PART_WIDTH, 0.0f, PART_WIDTH, rect.height));
		UIUtils.CreateVertBorderSeparator(m_CommonFilterPanel, new Rect(rect.width - PART_WIDTH - SPACING, 0.0f, SPACING, rect.height));
	}

	/// <summary>
	/// Создает на панели фильтров кнопку фильтра по количеству игроков
	/// </summary>
	protected void CreateButtonSeats(Rect _Rect) {
		SetFilterButton(UILobbyControllerGarbetia.FilterButtonType.Seats, UISelectButtonHover.Create(m_CommonFilterPanel, "button_seats", _Rect, Language.Get("LOBBY_POKER_TABLE_SEATS_COUNT"),
		new List<string> { Language.Get("LOBBY_POKER_TABLE_ANY_SEATS"), Language.Get("LOBBY_POKER_TABLE_FIVE_SEATS"), Language.Get("LOBBY_POKER_TABLE_NINE_SEATS") }, (int)Settings.TableSeats,
		UIRender.GetStyle("lobby_menu_select_button"), (_State) => {
			// The selected index is cast straight to PokerTableSeats, so the three labels must
			// stay in that enum's order.
			m_LobbyController.UpdateSeats((PokerTableSeats)_State);
		}, UIButtonHoverModificator.AppearingEffect));
	}

	/// <summary>
	/// Создает на панели фильтров кнопку фильтра по скорости
	/// </summary>
	protected void CreateButtonSpeed(Rect _Rect) {
		SetFilterButton(UILobbyControllerGarbetia.FilterButtonType.Speed, UISelectButtonHover.Create(m_CommonFilterPanel, "button_speed", _Rect, Language.Get("LOBBY_POKER_TABLE_SPEED"),
		new List<string> { Language.Get("LOBBY_POKER_TABLE_ANY_SPEED"), Language.Get("LOBBY_POKER_TABLE_NORMAL"), Language.Get("LOBBY_POKER_TABLE_FAST") }, (int)Settings.TableSpeed,
		UIRender.GetStyle("lobby_menu_select_button"), (_State) => {
			// Same index-to-enum rule: the labels must stay in PokerTableSpeed order.
			m_LobbyController.UpdateSpeed((PokerTableSpeed)_State);
		}, UIButtonHoverModificator.AppearingEffect));
	}

	/// <summary>
	/// Hide Full \ Show Full tables
	/// </summary>
	protected void CreateButtonFull(Rect _Rect) {
		SetFilterButton(UILobbyControllerGarbetia.FilterButtonType.FullTables, UISelectButtonHover.Create(
			m_CommonFilterPanel,
			"button_full",
			_Rect,
			Language.Get("LOBBY_FULL_TABLE_MODE"),
			new List<string>
		{
			Language.Get("LOBBY_FULL_TABLE_HIDE"),
			Language.Get("LOBBY_FULL_TABLE_SHOW")
		},
			Settings.ShowFullTables ? (int)ShowHideMode.Show : (int)ShowHideMode.Hide,
			UIRender.GetStyle("lobby_menu_select_button"),
			(_State) => {
				// The index is compared with ShowHideMode.Show, so the Hide and Show labels must
				// follow ShowHideMode's values.
				m_LobbyController.UpdateFullFlag(_State == (int)ShowHideMode.Show);
			},
			UIButtonHoverModificator.AppearingEffect
		)
	);
	}

	protected void CreateButtonVIP(Rect _Rect) {
		// Declared before assignment so the callback can capture it and reset the shown state.
		UISelectButtonHover buttonHover = null;
		buttonHover = UISelectButtonHover.Create(
			m_CommonFilterPanel,
			"button_vip",
			_Rect,
			Language.Get("LOBBY_POKER_TABLE_VIPS"),
			new List<string>{
				Language.Get("LOBBY_POKER_TABLE_REGULAR"),
				Language.Get("LOBBY_POKER_TABLE_VIP"),
				Language.Get("LOBBY_POKER_TABLE_VIP_ANY")
			},
			(int)Settings.TableVIP, UIRender.GetStyle("lobby_menu_select_button"), (_State) => {
				// The chosen value is sent first; if VIP is not enabled, a pick of index 1 or 2 is
				// undone by resetting the button to 0 and sending DoNotShowVIP, so choosing VIP
				// ends with the controller on DoNotShowVIP.
				m_LobbyController.UpdateVIP((PokerTableVIP)_State);
				if (!VipManager.instance.VipEnabled) {
					if (_State == 1 || _State == 2) {
						buttonHover.CurrentState = 0;
						m_LobbyController.UpdateVIP(PokerTableVIP.DoNotShowVIP);
					}
				}
			},
			UIButtonHoverModificator.AppearingEffect
		);
		SetFilterButton(UILobbyControllerGarbetia.FilterButtonType.VIPTables, buttonHover);
	}

	protected void CreateButtonEmpty(Rect _Rect) {
		SetFilterButton(
		UILobbyControllerGarbetia.FilterButtonType.EmptyTables,
		UISelectButtonHover.Create(
			m_CommonFilterPanel,
			"button_empty",
			_Rect,
			Language.Get("LOBBY_EMPTY_TABLE_MODE"),
			new List<string>
			{
				Language.Get("LOBBY_FULL_TABLE_HIDE"),
				Language.Get("LOBBY_FULL_TABLE_SHOW")
			},
			Settings.ShowEmptyTables ? (int)ShowHideMode.Show : (int)ShowHideMode.Hide,
			UIRender.GetStyle("lobby_menu_select_button"),
			(_State) => {
				m_LobbyController.UpdateEmptyFlag(_State == (int)ShowHideMode.Show);
			},
			UIButtonHoverModificator.AppearingEffect
		)
	);
	}

	private void UpdateVip() {
		// With VIP off, both the controller and the VIP button are forced to DoNotShowVIP; with
		// VIP on nothing changes.
		if (!VipManager.instance.VipEnabled) {
			if (m_LobbyController != null) {
				m_LobbyController.UpdateVIP(PokerTableVIP.DoNotShowVIP);
			}
			UISelectButton vipButton = GetFilterButton(UILobbyControllerGarbetia.FilterButtonType.VIPTables) as UISelectButton;
			if (vipButton.IsNotNULL()) {
				vipButton.CurrentState = (int)PokerTableVIP.DoNotShowVIP;
			}
		}
		// Cleared in both branches, so an enabled VIP state just drops the pending flag.
		m_IsDirtyVip = false;
	}

	private void SetVipDirty() {
		m_IsDirtyVip = true;
		// Applied now only when active in the hierarchy; otherwise DoEnable picks up the flag.
		if (gameObject.activeInHierarchy) {
			UpdateVip();
		}
	}

	public override void SelectTable(TableInfo _Table, bool _Immediate) {
		base.SelectTable(_Table, _Immediate);
		PokerTableInfo table = _Table as PokerTableInfo;
		if (m_Rule.IsNotNULL() && table != null) {
			// Rake is scaled by 100, so a rake of 0.05 is formatted as 5, then upper-cased
			// culture-invariantly.
			m_Rule.Text = Language.Format("POKER_LOBBY_RULE_PRO", table.Rake * 100.0).ToUpperInvariant();
		}
		// Simple type
		if (m_DeskSelectionType == PokerDeskSelectionType.Simple && m_SimpleTypeLabel.IsNotNULL() && table != null) {
			m_SimpleTypeLabel.Text = Language.Format("LOBBY_POKER_BUYIN", table.Buyin);
		}
	}

	//--------------------------------------------------------------------------
	// Инвертировать состояния фильтров
	//--------------------------------------------------------------------------
	private void SetButtonsState(bool _IsEnabled) {
		// Greys or restores every filter button's colour and sets its Condition to match.
		foreach (UIButton button in GetAllFilterButtons()) {
			UIUtils.SetActiveColor(button, _IsEnabled);
			button.Condition = _IsEnabled;
		}
	}

	/// <summary>
	/// Showing friends (_Value true) turns the filter buttons off and hiding them turns them back
	/// on; the Simple buy-in label is cleared either way until the next SelectTable.
	/// </summary>
	public override void SwitchDisplayFriend(bool _Value, bool _UpdateCategory) {
		base.SwitchDisplayFriend(_Value, _UpdateCategory);
		// Button state
		SetButtonsState(!_Value);
		// Simple type
		if (m_DeskSelectionType == PokerDeskSelectionType.Simple && m_SimpleTypeLabel.IsNotNULL()) {
			m_SimpleTypeLabel.Text = string.Empty;
		}
	}

	public void UpdateDifficulty(PokerTableDifficulty _Difficulty, bool _Instant) {
		// Forwards only when a wheel exists in Difficulty mode; in other modes the call is
		// ignored.
		if (m_DeskSelectionType == PokerDeskSelectionType.Difficulty && m_BuyInWheel.IsNotNULL()) {
			m_BuyInWheel.UpdateDifficulty(_Difficulty, _Instant);
		}
	}

	public void UpdateCategory(string _CategoryID, bool _Instant) {
		// Same gating, for category changes in Buyin mode.
		if (m_DeskSelectionType == PokerDeskSelectionType.Buyin && m_BuyInWheel.IsNotNULL()) {
			m_BuyInWheel.UpdateCategory(_CategoryID, _Instant);
		}
	}

	public void UpdateEmptyFlag(bool _Value) {
		UISelectButton emptyButton = (GetFilterButton(UILobbyControllerGarbetia.FilterButtonType.EmptyTables) as UISelectButton);
		// The state is written only when it differs; true maps to 1, and a button already at 1 is
		// left as is.
		int value = _Value ? 1 : 0;
		if (emptyButton.IsNotNULL() && emptyButton.CurrentState != value) {
			emptyButton.CurrentState = value;
		}
	}

	protected override void DoAwake() {
		base.DoAwake();
		// Paired with the removal in DoDestroy; without it VipManager would keep a reference to
		// this lobby and keep calling it after destruction.
		VipManager.instance.OnVipEnable += SetVipDirty;
	}

	protected override void DoDestroy() {
		base.DoDestroy();
		VipManager.instance.OnVipEnable -= SetVipDirty;
	}

	protected override void DoEnable() {
		base.DoEnable();
		// Applies a VIP change that arrived while the object was inactive.
		if (m_IsDirtyVip) {
			UpdateVip();
		}
	}
}
