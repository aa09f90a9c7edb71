/*
 * Shows the tournaments menu as a multiview view and decides which table views to reuse or free
 * before opening it. Instantiate normalises the game id and passes CreateOrShowMenuInstance to
 * TryFreeSlot as the action to run once a slot is free. TryFreeSlot may instead switch to an open
 * table that already matches, ask a table to quit first, or show an error. The menu instance and
 * its content nodes are static, so rebuilding content removes the previous nodes first. While
 * enabled, the menu follows changes to the account's current game and rebuilds content only when
 * the validated id differs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuTournaments : MultiviewNode
{
	private static MenuTournaments m_MenuInstance;
	/// <summary>
	/// Starts as INVALID, so the first UpdateTournaments call with any other id builds the content.
	/// </summary>
	private GameID m_GameID = GameID.INVALID;
	private static UINode m_TnContent;
	private static UINode m_TnNode;
	private static UITournamentsList m_TnList;
	/// <summary>
	/// Target the list recenters on; OnShow applies it once and then clears it.
	/// </summary>
	private UITournamentsList.ButtonType? m_RecenterTo;

	public MenuTournaments()
	{
	}

	public static void Instantiate(bool _Switch = true, MultiviewSlot _Slot = MultiviewSlot.ALL, TableType _Type = TableType.TOURNAMENT, GameID? _GameID = null, UITournamentsList.ButtonType? _RecenterTo = null)
	{
		_GameID = new GameID?(ValidateGameID(_GameID));
		TryFreeSlot(delegate
		{
			CreateOrShowMenuInstance(_Slot, _GameID, _Switch, _RecenterTo);
		}, _Switch, null, _Type, _GameID, null);
	}

	public static void DestroyInstance()
	{
		if (m_MenuInstance.IsNotNULL())
		{
			m_MenuInstance.Remove(-1f);
		}
		m_MenuInstance = null;
	}

	/// <summary>
	/// With multiview on, this always targets the ALL slot and switches to it; without multiview, a
	/// tournaments dialog is shown instead.
	/// </summary>
	public static void InstantiateMenuOrDialog(TableType _Type = TableType.TOURNAMENT, GameID? _GameID = null, UITournamentsList.ButtonType? _RecenterTo = null)
	{
		_GameID = new GameID?(ValidateGameID(_GameID));
		if (Account.instance.EnableMultiview)
		{
			Instantiate(true, MultiviewSlot.ALL, _Type, _GameID, _RecenterTo);
		}
		else
		{
			UIDialogTournaments.Instantiate(_GameID, _RecenterTo);
		}
	}

	public override UIEventType SupportEvents
	{
		get
		{
			return base.SupportEvents | UIEventType.Input;
		}
	}

	/// <summary>
	/// Falls back in two steps. A null id becomes the account's current game, and a game with no
	/// announced tournament becomes POKER. For example, ROULETTE with nothing announced returns
	/// POKER.
	/// </summary>
	public static GameID ValidateGameID(GameID? _GameID)
	{
		GameID gameID;
		if (_GameID.HasValue)
		{
			gameID = _GameID.Value;
		}
		else
		{
			gameID = Account.instance.CurrentGame;
		}
		_GameID = new GameID?(gameID);
		if (!TournamentManager.Instance.HasAnnouncedTournament(_GameID.Value))
		{
			_GameID = new GameID?(GameID.POKER);
		}
		return _GameID.Value;
	}

	/// <summary>
	/// In single-table layouts (Mode1, or multiview off), the first table view found decides the
	/// outcome and the method returns. A matching table is switched to, and the action does not
	/// run. A non-matching table is asked to quit, and the action runs once the quit completes. In
	/// the two-bottom-slot layout, two permanent tables give an error, and a matching table is
	/// switched to. Otherwise, and whenever no table stands in the way, _Action runs directly.
	/// _IsActive is checked before acting and again after the quit; if it fails, the unavailable
	/// dialog uses _Title.
	/// </summary>
	public static void TryFreeSlot(Action _Action, bool _Switch = true, Func<bool> _IsActive = null, TableType _Type = TableType.TOURNAMENT, GameID? _GameID = null, string _Title = null)
	{
		GameID gameID;
		if (_GameID.HasValue)
		{
			gameID = _GameID.Value;
		}
		else
		{
			// _GameID is null here, so validation starts from the account's current game.
			gameID = ValidateGameID(_GameID);
		}
		_GameID = new GameID?(gameID);
		if ((Account.instance.EnableMultiview && AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode1) || !Account.instance.EnableMultiview)
		{
			foreach (MultiviewNode result in MultiviewManager.Instance.Views)
			{
				// The cast can be null for non-table views; table is only used after
				// MenuUtils.IsTable accepts the view.
				Table table = result as Table;
				if (MenuUtils.IsTable(result))
				{
					// With multiview on, permanent (non-temporal) tables are skipped, and only a
					// temporal table is a candidate to switch to or quit.
					if (!table.IsTemporal && Account.instance.EnableMultiview)
					{
						continue;
					}
					if (CanSwitchTable(table, _Type, _GameID.Value))
					{
						if (_Switch)
						{
							MultiviewManager.Instance.SwitchToView(result.Slot, true);
						}
					}
					else if (_Action != null)
					{
						if (_IsActive == null || _IsActive.Invoke())
						{
							table.QuitToMenu(false, true, null, null, delegate(bool _IsComplete)
							{
								if (_IsComplete)
								{
									if (_IsActive == null || _IsActive.Invoke())
									{
										_Action();
									}
									else
									{
										ShowUnavailableDialog(_Title);
									}
								}
							}, null, true);
						}
						else
						{
							ShowUnavailableDialog(_Title);
						}
					}
					// Only the first table view considered is acted on, whatever the outcome.
					return;
				}
			}
		}
		else
		{
			MultiviewNode leftView = MultiviewManager.Instance.GetViewInSlot(MultiviewSlot.BOTTOM_LEFT);
			MultiviewNode rightView = MultiviewManager.Instance.GetViewInSlot(MultiviewSlot.BOTTOM_RIGHT);
			if (MenuUtils.IsTable(leftView) && MenuUtils.IsTable(rightView))
			{
				Table leftTable = leftView as Table;
				Table rightTable = rightView as Table;
				// Two permanent tables leave no room for another, so an error is shown and logged
				// instead of running the action.
				if (!leftTable.IsTemporal && !rightTable.IsTemporal)
				{
					UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_TOO_MANY_TABLES"), true, UIDialog.BehaviourType.HideIfHidden, false);
					StatisticManager.LogErrorMessage("ERROR_TOO_MANY_TABLES");
					return;
				}
				if (CanSwitchTable(leftTable, _Type, _GameID.Value))
				{
					if (_Switch)
					{
						MultiviewManager.Instance.SwitchToView(MultiviewSlot.BOTTOM_LEFT, true);
					}
					return;
				}
				if (CanSwitchTable(rightTable, _Type, _GameID.Value))
				{
					if (_Switch)
					{
						MultiviewManager.Instance.SwitchToView(MultiviewSlot.BOTTOM_RIGHT, true);
					}
					return;
				}
			}
		}
		// Reached when no table blocked or consumed the request; this includes two bottom tables
		// where at least one is temporal and neither matches.
		if (_Action != null)
		{
			if (_IsActive == null || _IsActive.Invoke())
			{
				_Action();
			}
			else
			{
				ShowUnavailableDialog(_Title);
			}
		}
	}

	public static void ShowUnavailableDialog(string _Title)
	{
		UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, _Title, Language.Get("UNAVAILABLE_SCHEDULED_EVENT_DESCRIPTION"), true, UIDialog.BehaviourType.HideIfHidden, false);
	}

	/// <summary>
	/// Returns false if any MTT table is open. Without multiview, the slot is free only when no
	/// table has a session outside the tutorial. Mode1 needs the bottom-left slot free of tables,
	/// Mode2 needs either bottom slot free, and any other mode is treated as free.
	/// </summary>
	public static bool HasFreeSlotForMTT()
	{
		if (TableManager.Instance.HasTableView((Table _Table) => _Table.IsMTT))
		{
			return false;
		}
		if (!Account.instance.EnableMultiview)
		{
			return !TableManager.Instance.HasTableView((Table _Table) => _Table.Session != null && !_Table.IsTutorial);
		}
		switch (AppConfig.MULTIVIEW_MODE)
		{
		case Project.MultiviewMode.Mode1:
		{
			MultiviewNode viewInSlot = MultiviewManager.Instance.GetViewInSlot(MultiviewSlot.BOTTOM_LEFT);
			return !MenuUtils.IsTable(viewInSlot);
		}
		case Project.MultiviewMode.Mode2:
		{
			MultiviewNode leftView = MultiviewManager.Instance.GetViewInSlot(MultiviewSlot.BOTTOM_LEFT);
			MultiviewNode rightView = MultiviewManager.Instance.GetViewInSlot(MultiviewSlot.BOTTOM_RIGHT);
			return !MenuUtils.IsTable(leftView) || !MenuUtils.IsTable(rightView);
		}
		}
		return true;
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		this.Create();
	}

	protected override void DoEnable()
	{
		base.DoEnable();
		// Subscribed only while enabled and removed in DoDisable, so a disabled menu does not
		// rebuild on game changes.
		Account.instance.CurrentGameChanged += UpdateTournaments;
	}

	protected override void DoDisable()
	{
		base.DoDisable();
		Account.instance.CurrentGameChanged -= UpdateTournaments;
	}

	protected override void OnEnableView()
	{
		base.OnEnableView();
		base.gameObject.SetActive(true);
	}

	protected override void OnDisableView()
	{
		base.OnDisableView();
		base.gameObject.SetActive(false);
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		base.OnProcessEvent(_Event);
		// Escape returns to the main menu and consumes the event so nothing else handles it.
		if (_Event.Type == UIEventType.Input && _Event.KeyCode == KeyCode.Escape)
		{
			MenuMain.Instantiate();
			this.UseEvent(_Event);
		}
	}

	public override void OnShow()
	{
		base.OnShow();
		if (m_TnList.IsNotNULL())
		{
			m_TnList.Showreel(this.m_RecenterTo);
		}
		this.m_RecenterTo = null;
		// Requests tournament data for the current validated game each time the menu is shown.
		TournamentManager.Instance.Read(m_GameID);
	}

	private static void CreateOrShowMenuInstance(MultiviewSlot _Slot, GameID? _GameID, bool _Switch, UITournamentsList.ButtonType? _RecenterTo)
	{
		_GameID = new GameID?(ValidateGameID(_GameID));
		if (m_MenuInstance.IsNULL())
		{
			// The recenter target is set before UpdateTournaments builds the list, because
			// CreateTournamentsButtons reads it.
			m_MenuInstance = MenuUtils.CreateAndAttachView<MenuTournaments>(GetSlot(_Slot), _Switch);
			m_MenuInstance.m_RecenterTo = _RecenterTo;
		}
		else
		{
			m_MenuInstance.m_RecenterTo = _RecenterTo;
			// An existing instance that lost its slot is reattached; one still attached is just
			// switched to.
			if (!MultiviewManager.Instance.GetSlotByView(m_MenuInstance).HasValue)
			{
				MenuUtils.AttachView(GetSlot(_Slot), m_MenuInstance, _Switch);
			}
			else
			{
				MultiviewManager.Instance.SwitchToView(m_MenuInstance.Slot, true);
			}
		}
		// Content is rebuilt only when the validated id differs from the one already shown.
		m_MenuInstance.UpdateTournaments(_GameID.Value);
	}

	private void CreateContent()
	{
		if (m_TnContent.IsNotNULL())
		{
			m_TnContent.Remove(-1f);
		}
		// HD layouts shift the content down by 64 units.
		float contentY = (AppConfig.IS_HD ? 64 : 0);
		Rect rect = new Rect(0f, contentY, RectInLCS.width, RectInLCS.height);
		m_TnContent = UINode.Create(this, "TnContent", rect, false);
		Rect topPanelRect = new Rect(10f, 10f, RectInLCS.width - 20f, 76f);
		UINode uinode = UINode.Create(m_TnContent, "top_panel", topPanelRect, false);
		UIImage.Create(uinode, "top_panel_img", uinode.RectInLCS, UIRender.GetStyle("tournaments_top_panel"), false);
		UIText.Create(uinode, "top_panel_label", uinode.RectInLCS, Language.Get("TOURNAMENTS_MAIN_CAPTION"), UIRender.GetStyle("tournaments_top_panel_label"), false, null);
		if (Account.instance.EnableMultiview && !AppConfig.IS_HD)
		{
			UINode multiviewButtonNode = UINode.Create(uinode, "multi_view_button_node", new Rect(0f, -10f, RectInLCS.width, RectInLCS.height), false);
			UIMultiviewButton.Create(multiviewButtonNode, "multi_view_button", new Rect(uinode.RectInLCS.width - 118f, -23f, 120f, 120f), UIRender.GetStyle("screens_button"), UIButtonHoverModificator.AppearingEffect, true, false);
		}
		this.CreateTournamentsButtons(m_TnContent);
		if (!AppConfig.IS_HD)
		{
			this.CreatePopupButtons();
		}
	}

	/// <summary>
	/// An explicit slot is used as given. ALL means BOTTOM_LEFT, or BOTTOM_RIGHT when Mode2 already
	/// has a table in the bottom-left slot.
	/// </summary>
	private static MultiviewSlot GetSlot(MultiviewSlot _Slot)
	{
		MultiviewSlot multiviewSlot = MultiviewSlot.BOTTOM_LEFT;
		if (_Slot != MultiviewSlot.ALL)
		{
			multiviewSlot = _Slot;
		}
		else if (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2 && MenuUtils.IsTable(MultiviewManager.Instance.GetViewInSlot(multiviewSlot)))
		{
			multiviewSlot = MultiviewSlot.BOTTOM_RIGHT;
		}
		return multiviewSlot;
	}

	private void CreatePopupButtons()
	{
		UIPopupButtons popupButtons = UIPopupButtons.Create(this, "popup_buttons", (UINode _Group, Action _Action) => UIButton.Create(_Group, "main_button", new Rect(10f, -15f, 120f, 120f), Language.Get("NEWS_FEED_TITLE"), UIRender.GetStyle("tournaments_top_panel_events_button_text"), _Action, UIButtonHoverModificator.AppearingEffect), (UINode _Group) => {
			UINode uinode = UIImage.Create(_Group, "main_button_icon", new Rect(10f, 5f, 120f, 120f), UIRender.GetStyle("tournaments_top_panel_events_button"), false);
			uinode.IgnoreEvents = true;
			return uinode;
		}, this.Slot, null, 35f, true);
		// Badge count and minor/major state are supplied as delegates, so they are read from the
		// popup buttons rather than fixed at creation.
		UIBadge.Create(this, "panel_count_events", new Vector2(102f, 32f), new Func<int>(popupButtons.GetFullBadgeCount), new Func<UIBadge.StateType>(() => popupButtons.IsMinorBadge() ? UIBadge.StateType.MINOR : UIBadge.StateType.MAJOR), TextAnchor.MiddleRight, null, null, 0.8f, 0.2f);
	}

	private void CreateTournamentsButtons(UINode _Parent)
	{
		if (m_TnNode.IsNotNULL())
		{
			m_TnNode.Remove(-1f);
			m_TnNode = null;
		}
		m_TnNode = UINode.Create(_Parent, "tournaments_node", UICamera.ScreenRectOffset.Add(_Parent.RectInLCS), false);
		UINode uinode;
		// Roulette gets a single large button whose callback calls UpdateTournaments, which
		// rebuilds only if the id changed. Other games get the list, whose callback rebuilds these
		// buttons under the same parent.
		if (this.m_GameID == GameID.ROULETTE)
		{
			uinode = UITournamentButtonRouletteSitNGoBig.Create(m_TnNode, "tournament", new Rect(0f, 0f, 860f, 404f), null, delegate
			{
				UpdateTournaments(this.m_GameID);
			}, true);
		}
		else
		{
			uinode = (m_TnList = UITournamentsList.Create(m_TnNode, "tournaments_list", default(Rect), null, delegate
			{
				CreateTournamentsButtons(_Parent);
			}));
			m_TnNode.EnableAttribute(UIAttributeClipping.ID, true);
			m_TnList.Showreel(m_RecenterTo);
		}
		// Centres the chosen node in the tournaments node. For example, an 860-wide button in a
		// node centred at x 500 gets offset x 70.
		uinode.Offset = new Vector2(m_TnNode.RectInLCS.center.x - uinode.Rect.width / 2f, m_TnNode.RectInLCS.center.y - uinode.Rect.height / 2f);
	}

	private void Create()
	{
		this.Create(UICamera.viewPort);
		UIUtils.CreateBackground(this, UIUtils.EBackroundType.Main);
	}

	private void UpdateTournaments(GameID _GameID)
	{
		_GameID = ValidateGameID(_GameID);
		if (this.m_GameID != _GameID)
		{
			this.m_GameID = _GameID;
			this.CreateContent();
		}
	}

	/// <summary>
	/// A tournament table must match the game and have a desk kind whose flag is set in _Type. For
	/// example, _Type MTT (16) matches only MTT desks, while TOURNAMENT (31) matches all four
	/// kinds. Any other table matches only if it is a party table and _Type includes PARTY.
	/// </summary>
	private static bool CanSwitchTable(Table _Table, TableType _Type, GameID _GameID)
	{
		if (_Table.IsTournament)
		{
			if (_Table.GameID != _GameID)
			{
				return false;
			}
			if ((_Table.DeskType.IsSitnGo() && (_Type & TableType.SITNGO) != 0) || (_Table.DeskType.IsBoost() && (_Type & TableType.BOOST) != 0) || (_Table.DeskType.IsMTT() && (_Type & TableType.MTT) != 0) || (_Table.DeskType.IsShootout() && (_Type & TableType.SHOOTOUT) != 0))
			{
				return true;
			}
		}
		return _Table.IsParty && (_Type & TableType.PARTY) != 0;
	}

    /// <summary>
    /// Bit flags: TOURNAMENT and ANY are both 31 (1+2+4+8+16), and MTT is 16, its own single bit.
    /// </summary>
    [Flags]
    public enum TableType
	{
		SITNGO = 1,
		SHOOTOUT = 2,
		PARTY = 4,
		BOOST = 8,
		MTT = 16,
		TOURNAMENT = 31,
		ANY = 31
	}
}
