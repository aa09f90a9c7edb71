/*
 * Builds a horizontal row of profile action icons for one player (friend add or remove, message,
 * chips, gift or property, a mute toggle when a table exists, complaint, view tables), each with
 * an optional caption and dimmed when unavailable. Create stores the player, table and callbacks,
 * makes a root child and calls UpdateButtons, which throws away the old nodes and rebuilds the row
 * from CreateActionsList. Every frame Update rebuilds when the friend flag or table presence
 * changes, and otherwise lets each action's own update delegate refresh it in place. Each action
 * logs a statistics event before opening its dialog or menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPlayerProfileActions : UINode {
	/// <summary>
	/// Alpha given to both icon and caption of any action whose condition is false.
	/// </summary>
	const float	INACTIVE_ALPHA = 0.35f;

	// public

	public static UIPlayerProfileActions	Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, Table _Table, Action _CloseAction, bool _ShowText, float _IconSize, float _TextHeight, float _TextOffset, Action _ReloadProperties) {
		// The object is created under the group first and only then initialised, so the instance
		// Create runs on a node already in the hierarchy.
		UIPlayerProfileActions	node = UITools.CreateObject<UIPlayerProfileActions>(_Group, _ID);
		node.Create(_Rect, _Player, _Table, _CloseAction, _ShowText, _IconSize, _TextHeight, _TextOffset, _ReloadProperties);
		return node;
	}

	// MonoBehaviour

	void Update() {
		if (m_Player == null)
			return;
		// The list is null until Create has run UpdateButtons, so frames before that do nothing.
		if (m_ActionsList == null)
			return;
		// Friendship or table presence decides which actions exist at all, so such a change needs
		// a full rebuild; smaller changes are handled by the per-action update delegates.
		if (m_Player.IsFriend != m_PlayerIsFriend || TableIsLive() != m_TableIsLive)
			UpdateButtons();
		else
			foreach (ActionDescr iter in m_ActionsList)
				iter.Update();
	}

	public void Create(Rect _Rect, PlayerInfo _Player, Table _Table, Action _CloseAction, bool _ShowText, float _IconSize, float _TextHeight, float _TextOffset, Action _ReloadProperties) {
		Create(_Rect);
		// The fields must be set before UpdateButtons below, because CreateActionsList and the
		// delegates it builds read them.
		m_Player = _Player;
		m_Table = _Table;
		m_CloseAction = _CloseAction;
		m_ReloadProperties = _ReloadProperties;
		m_ShowText = _ShowText;
		m_TextHeight = _TextHeight;
		m_TextOffset = _TextOffset;
		m_IconSize = _IconSize;
		// All action nodes live under this child so UpdateButtons can clear them with
		// RemoveAllNodes without touching this node.
		m_Root = Create(this, "root", RectInLCS);
		m_Root.OptimizeStrategy = UIOptimizeStrategy.Parallel;
		UpdateButtons();
	}

	// private

	List<ActionDescr>	CreateActionsList() {
		// Builds the actions in display order. The friend button, message, chips and property
		// buttons are always added, so the list is never empty; the mute toggle appears only with
		// a table, the complaint button only when the config flag is set, and the tables button
		// only without a table.
		List<ActionDescr>			actionsList;
		ButtonDescr					button;
		ToggleDescr					toggle;
		bool						playerIsGame;
		bool						playerMuted;

		actionsList = new List<ActionDescr>();
		// A friend gets an enabled remove button; otherwise the add button is enabled only when
		// the player is not IsAccount.
		if (m_PlayerIsFriend)
			actionsList.Add(	new ButtonDescr(	UIRender.GetStyle("profile_game_remove_friend"),
													m_PlayerIsFriend,
													delegate () {
														LogProfileAction("remove_friend");
														UIDialogBuddyRemove.Instantiate(m_Player);
													},
													delegate () { return Language.Get("PROFILE_BUTTON_REMOVE_FRIEND"); }));
		else
			actionsList.Add(	new ButtonDescr(	UIRender.GetStyle("profile_game_add_friend"),
													!m_Player.IsAccount && !m_PlayerIsFriend,
													delegate () {
														LogProfileAction("add_friend");
														UIDialogBuddyAdd.Instantiate(m_Player);
													},
													delegate () { return Language.Get("PROFILE_BUTTON_ADD_FRIEND"); }));
		// Messaging is enabled only for friends and, after opening the signals menu, runs the
		// close callback when one is given.
		actionsList.Add(	new ButtonDescr(	UIRender.GetStyle("profile_game_message"),
												m_PlayerIsFriend,
												delegate () {
													LogProfileAction("send_message");
													MenuSignals.Instantiate(m_Player);
													if (m_CloseAction != null)
														m_CloseAction();
												},
												delegate () { return Language.Get("GENERAL_MESSAGE"); }));
		// The chips button is always enabled; IsAccount switches both its style and caption
		// between adding chips and sending them.
		actionsList.Add(	new ButtonDescr(	m_Player.IsAccount ? UIRender.GetStyle("profile_game_add_chips") : UIRender.GetStyle("profile_game_send_chips"),
												true,
												delegate () {
													LogProfileAction("add_chips");
													SendChipsToPlayer();
												},
												delegate () { return m_Player.IsAccount ? Language.Get("PROFILE_BUTTON_ADD_CHIPS") : Language.Get("MENU_BASE_SHARE"); }));
		actionsList.Add(	new ButtonDescr(	UIRender.GetStyle("profile_game_property"),
												true,
												delegate () {
													LogProfileAction("buy_gift");
													// After a shop item comes back from the property
													// list, the profile's property reload callback runs
													// when set.
													UIDialogPlayerPropertyList.Instantiate(m_Player, m_CloseAction, ((ShopItem _ShopItem) => { if (m_ReloadProperties != null) { m_ReloadProperties(); } }));
												},
												delegate () { return m_Player.IsAccount ? Language.Get("PROFILE_PROPERTY") : Language.Get("SHOP_GIFT_PAGE"); }));
		if (m_TableIsLive) {
			// This local is captured by both the toggle's action and its update delegate, so it
			// always holds the last mute state the row has shown.
			playerMuted = m_Table.IsPlayerMuted(m_Player.ID);
			// The lambdas below refer to toggle, and C# requires the variable to be definitely
			// assigned before a lambda can capture it, hence the null first.
			toggle = null;
			toggle =	new ToggleDescr(UIRender.GetStyle("profile_chat_block_fit"),
										playerMuted,
										!m_Player.IsAccount,
										delegate (bool _Enable) {
											LogProfileAction(_Enable ? "block" : "unblock");
											m_Table.SetPlayerMute(m_Player.ID, _Enable);
											playerMuted = _Enable;
										},
										delegate (bool _Enable) { return _Enable ? Language.Get("PROFILE_BUTTON_UNBLOCK") : Language.Get("PROFILE_BUTTON_BLOCK"); },
										delegate () {
											// Polled every frame: if the table's mute state
											// changed elsewhere, the cached value and the toggle's
											// visual state are brought back in line.
											if (playerMuted != m_Table.IsPlayerMuted(m_Player.ID))
												toggle.SetToggled(playerMuted = m_Table.IsPlayerMuted(m_Player.ID));
										});
			actionsList.Add(toggle);
		}
		// Complaints are offered only when the config flag is set, and enabled only for a player
		// who is not IsAccount.
		if (AppConfig.SUPPORT_SUPPORT)
			actionsList.Add(	new ButtonDescr(	UIRender.GetStyle("profile_game_complain"),
													!m_Player.IsAccount,
													delegate () {
														LogProfileAction("complain");
														UIDialogComplain.Instantiate(m_Player);
													},
													delegate () { return Language.Get("PROFILE_BUTTON_COMPLAIN"); }));
		if (!m_TableIsLive) {
			playerIsGame = PlayerInGame();
			// Assigned null first for the same definite-assignment reason as the toggle above.
			button = null;
			button =	new ButtonDescr(	UIRender.GetStyle("profile_game_tables"),
											playerIsGame,
											delegate () {
												LogProfileAction("tables");
												MenuLobby.Instantiate(m_Player, true, MultiviewSlot.ALL);
												if (m_CloseAction != null)
													m_CloseAction();
											},
											delegate () { return Language.Get("PROFILE_VIEW_TABLES"); },
											delegate () {
												// Polled every frame, so the tables button becomes
												// enabled or disabled as the player enters or leaves
												// a game without rebuilding the row.
												if (playerIsGame != PlayerInGame())
													button.SetCondition(playerIsGame = PlayerInGame());
											});
			actionsList.Add(button);
		}
		return actionsList;
	}

	void				UpdateButtons() {
		float			offset;
		float			width;
		float			textWidth;

		if (m_Player == null)
			return;
		// Old nodes are removed before the new list creates its own, otherwise icons from the
		// previous layout would stay on screen.
		m_Root.RemoveAllNodes();
		// These snapshots are what Update compares against to decide on the next rebuild.
		m_PlayerIsFriend = m_Player.IsFriend;
		m_TableIsLive = TableIsLive();
		m_ActionsList = CreateActionsList();
		// width is the free space per action after all icons are placed. Example: a 400 wide row,
		// 5 actions, icon 60 gives width (400-300)/5 = 20, textWidth 70 and offsets 10, 90, 170,
		// 250, 330, so each icon is centred in an 80 wide slot.
		width = (RectInLCS.width - m_ActionsList.Count * m_IconSize) / m_ActionsList.Count;
		textWidth = m_IconSize + width - 10;
		offset = width / 2;
		foreach (ActionDescr iter in m_ActionsList) {
			iter.Create(m_Root, m_ShowText, offset, textWidth, m_IconSize, m_TextOffset, m_TextHeight);
			offset += m_IconSize + width;
		}
	}

	bool				PlayerInGame() {
		// True only for a player who is not IsAccount and is both in a game and online.
		return m_Player != null && !m_Player.IsAccount && m_Player.InGame && m_Player.Online;
	}

	bool				TableIsLive() {
		return m_Table.IsNotNULL();
	}

	void				SendChipsToPlayer() {
		// For IsAccount the chips purchase is shown inside the table when one exists, or the store
		// chips page otherwise, and the close callback runs in both cases; other players get the
		// send dialog, which receives the close callback instead.
		if (m_Player.IsAccount) {
			if (m_Table.IsNotNULL()) {
				m_Table.ShowDialogChipsBuyInGame(m_CloseAction);
			} else {
				MenuStore.Instantiate(UIStore.PageType.Chips, null);
			}
			if (m_CloseAction != null)
				m_CloseAction();
		} else
			UIDialogChipsSend.Instantiate(m_Player, m_CloseAction);
	}

	/// <summary>
	/// Appends a suffix to the action name, so "add_friend" is logged as "add_friend_action" along
	/// with the player and table.
	/// </summary>
	void				LogProfileAction(string _Action) {
		StatisticManager.LogUIProfileEvent(	m_Player,
											m_Table,
											string.Format("{0}_action", _Action));
	}

	PlayerInfo			m_Player;
	Table				m_Table;
	float				m_IconSize;
	float				m_TextHeight;
	float				m_TextOffset;
	bool				m_ShowText;
	bool				m_PlayerIsFriend;
	bool				m_TableIsLive;
	UINode				m_Root;
	/// <summary>
	/// Null until the first UpdateButtons; replaced on every rebuild.
	/// </summary>
	List<ActionDescr>	m_ActionsList;
	Action				m_CloseAction;
	Action				m_ReloadProperties;

	// private classes

	abstract class ActionDescr {
		/// <summary>
		/// Each subclass places its caption and control at the horizontal offset chosen by
		/// UpdateButtons.
		/// </summary>
		public		abstract void		Create(UINode _Root, bool _CreateText, float _Offset, float _TextWidth, float _IconSize, float _TextOffset, float _TextHeight);
		//
		protected					ActionDescr(UIStyle _Style, bool _Condition, Action _Update) {
										m_Style = _Style;
										// The condition decides both whether the control reacts
										// and which alpha it gets.
										m_Condition = _Condition;
										m_Update = _Update;
									}
		protected		void		CreateText(UINode _Root, Rect _Rect, string _Text) {
										// No caption node is made for null or empty text, so
										// m_Text stays null and SetText and SetCondition check it
										// before use.
										if (!string.IsNullOrEmpty(_Text)) {
											m_Text = UIText.Create(_Root, "text", _Rect, _Text.ToUpperInvariant(), UIRender.GetStyle("profile_icon_text"));
											m_Text.Alpha = m_Condition ? 1 : INACTIVE_ALPHA;
										}
									}
		public			void		SetText(string _Text) {
										if (m_Text.IsNotNULL())
											m_Text.Text = _Text.ToUpperInvariant();
									}
		/// <summary>
		/// The base only updates the caption; subclasses override to update their own control too.
		/// </summary>
		public	virtual	void		SetCondition(bool _Condition) {
										m_Condition = _Condition;
										if (m_Text.IsNotNULL())
											m_Text.Alpha = _Condition ? 1 : INACTIVE_ALPHA;
									}
		public			void		Update() {
										// The update delegate is optional and is what the outer
										// Update calls each frame when no rebuild is needed.
										if (m_Update != null)
											m_Update();
									}
		//
		protected	UIStyle			m_Style;
		protected	bool			m_Condition;
		protected	Action			m_Update;
		protected	UIText			m_Text;
	}

	class ButtonDescr : ActionDescr {
		public						ButtonDescr(UIStyle _Style, bool _Condition, Action _Action, Func<string> _GetText, Action _Update = null) : base(_Style, _Condition, _Update) {
										m_Action = _Action;
										m_GetText = _GetText;
									}
		//
		public		override void	Create(UINode _Root, bool _CreateText, float _Offset, float _TextWidth, float _IconSize, float _TextOffset, float _TextHeight) {
										Rect		rect;

										// The caption sits below the icon and is centred on it:
										// with offset 10, icon 60 and textWidth 70, x is 10 +
										// (60-70)/2 = 5, so the caption spans 5 to 75 around the
										// icon's centre at 40.
										rect = new Rect(_Offset + (_IconSize - _TextWidth) / 2, _IconSize + _TextOffset, _TextWidth, _TextHeight);
										// Passing null when captions are off leaves m_Text null.
										CreateText(_Root, rect, _CreateText ? m_GetText() : null);
										m_Button = UIButton.Create(	_Root,
																	"button",
																	new Rect(_Offset, 0, _IconSize, _IconSize),
																	string.Empty,
																	m_Condition,
																	m_Style,
																	m_Action,
																	UIButtonHoverModificator.DarkeningEffect);
										m_Button.Alpha = m_Condition ? 1 : INACTIVE_ALPHA;
									}
		public		override void	SetCondition(bool _Condition) {
										base.SetCondition(_Condition);
										// The button may not exist yet if this runs before Create,
										// so only the condition is stored then.
										if (m_Button.IsNotNULL()) {
											m_Button.Condition = _Condition;
											m_Button.Alpha = _Condition ? 1 : INACTIVE_ALPHA;
										}
									}
		//
		Action						m_Action;
		Func<string>				m_GetText;
		UIButton					m_Button;
	}

	class ToggleDescr : ActionDescr {
		/// <summary>
		/// _Enabled is the initial toggled state, separate from _Condition, which decides whether
		/// the toggle can be used.
		/// </summary>
		public						ToggleDescr(UIStyle _Style, bool _Enabled, bool _Condition, Action<bool> _Action, Func<bool, string> _GetText, Action _Update = null) : base(_Style, _Condition, _Update) {
										m_Enabled = _Enabled;
										m_Action = _Action;
										m_GetText = _GetText;
									}
		public		override void	Create(UINode _Root, bool _CreateText, float _Offset, float _TextWidth, float _IconSize, float _TextOffset, float _TextHeight) {
										Rect		rect;

										rect = new Rect(_Offset + (_IconSize - _TextWidth) / 2, _IconSize + _TextOffset, _TextWidth, _TextHeight);
										CreateText(_Root, rect, _CreateText ? m_GetText(m_Enabled) : null);
										m_Toggle = UIToggle.Create(	_Root,
																	"toggle",
																	new Rect(_Offset, 0, _IconSize, _IconSize),
																	m_Enabled,
																	string.Empty,
																	m_Condition,
																	m_Style,
																	delegate (bool _Value) {
																		// The action runs first and the caption is then
																		// switched to the text for the new value.
																		if (m_Action != null)
																			m_Action(_Value);
																		SetText(m_GetText(_Value));
																	});
										m_Toggle.Alpha = m_Condition ? 1 : INACTIVE_ALPHA;
									}
		public		override void	SetCondition(bool _Condition) {
										base.SetCondition(_Condition);
										if (m_Toggle.IsNotNULL()) {
											m_Toggle.Condition = _Condition;
											m_Toggle.Alpha = _Condition ? 1 : INACTIVE_ALPHA;
										}
									}
		//
		public						void		SetToggled(bool _Toggled) {
										// Changes only the toggle's shown state; nothing happens
										// before Create has made the toggle.
										if (m_Toggle.IsNotNULL())
											m_Toggle.Toggled = _Toggled;
									}
		//
		bool						m_Enabled;
		Action<bool>				m_Action;
		Func<bool, string>			m_GetText;
		UIToggle					m_Toggle;
	}
}
