/*
 * Shows a player's details as stacked rows of icon and text: chips, then coins for IsAccount, then
 * either the ID (as a copy button or a label) for IsAccount when asked, or the location, and a
 * status row for other players. Create builds the rows from cached copies of the player's values,
 * and Update compares the player with these caches every frame and rewrites only the rows whose
 * values changed. Rows that were never created stay null and are skipped.
 */
using System;
using UnityEngine;

public class UIPlayerProfileInfo : UINode {
	/// <summary>
	/// Minimum seconds between two clipboard notifications.
	/// </summary>
	const float					ID_NOTIFICATION_INTERVAL = 5f;
	//
	public static UIPlayerProfileInfo	Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, bool _ShowID, float _IconSize, float _TextHeight, float _TextOffset) {
										UIPlayerProfileInfo		node = UITools.CreateObject<UIPlayerProfileInfo>(_Group, _ID);
										node.Create(_Rect, _Player, _ShowID, _IconSize, _TextHeight, _TextOffset);
										return node;
									}
	//
	void							Update() {
										if (m_Player == null)
											return;
										// The assignment inside the call refreshes the cache, so
										// the text is rewritten only once per change.
										if (m_LocationNode.IsNotNULL() && m_Player.Location != m_Location)
											m_LocationNode.Text = GetLocationText(m_Location = m_Player.Location);
										if (m_AmountNode.IsNotNULL() && m_Player.Amount != m_Amount)
											m_AmountNode.Text = GetAmountText(m_Amount = m_Player.Amount);
										if (m_GoldNode.IsNotNULL() && m_Player.Gold != m_Gold)
											m_GoldNode.Text = GetGoldText(m_Gold = m_Player.Gold);
										// The table ID is tracked as well because the in-game text
										// names the table's game and buy-in, which can change
										// while the state stays InGame.
										if (m_StateNode.IsNotNULL() && (m_Player.GetState() != m_State || m_Player.LastLogin != m_LastLogin || m_Player.InGameTableID != m_TableID)) {
											m_TableID = m_Player.InGameTableID;
											m_StateNode.Text = GetStateText(m_State = m_Player.GetState(), m_Player.InGameTable, m_LastLogin = m_Player.LastLogin);
										}
									}
	//
	void							Create(Rect _Rect, PlayerInfo _Player, bool _ShowID, float _IconSize, float _TextHeight, float _TextOffset) {
										float		offset;

										Create(_Rect);
										m_Player = _Player;
										// Each row advances offset by text height plus text
										// offset.
										offset = 0;
										m_AmountNode = CreateInfoNode(	"Amount",
																		new Rect(0, offset, RectInLCS.width, _TextHeight),
																		UIRender.GetStyle("profile_chips_icon"),
																		_IconSize,
																		GetAmountText(m_Amount = m_Player.Amount));
										offset += _TextHeight + _TextOffset;
										if (m_Player.IsAccount) {
											m_GoldNode = CreateInfoNode("Coins",
																		new Rect(0, offset, RectInLCS.width, _TextHeight),
																		UIRender.GetStyle("profile_coins_icon"),
																		_IconSize,
																		GetGoldText(m_Gold = m_Player.Gold));
											offset += _TextHeight + _TextOffset;
										}
										// The ID control starts one row step above offset and is
										// two rows tall. Example: text height 20 and offset 5 put
										// chips at 0, coins at 25 and offset at 50, so the ID
										// spans 25 to 70, covering the coins row and the slot
										// below it.
										if (m_Player.IsAccount && _ShowID) {
											// Without clipboard access the same text is shown as a
											// plain label, with no copy action.
											if (HWUtils.IsClipboardAccessible)
												UIButton.Create(this,
																"button",
																new Rect(0, offset - _TextHeight - _TextOffset, RectInLCS.width, _TextHeight * 2 + _TextOffset),
																Utility.GetConvertedUserID(m_Player.ID.ToString()),
																UIRender.GetStyle("profile_id_edit_icon"),
																() => {
																	CopyIDToClipBoard(m_Player.ID);
																},
																UIButtonHoverModificator.DarkenColor);
											else
												UILabel.Create(	this,
																"button",
																new Rect(0, offset - _TextHeight - _TextOffset, RectInLCS.width, _TextHeight * 2 + _TextOffset),
																Utility.GetConvertedUserID(m_Player.ID.ToString()),
																UIRender.GetStyle("profile_id_edit_icon"));
										} else	// Can't show location in player properties
											m_LocationNode = CreateInfoNode("Location",
																			new Rect(0, offset, RectInLCS.width, _TextHeight),
																			UIRender.GetStyle("profile_location_icon"),
																			_IconSize,
																			GetLocationText(m_Location = m_Player.Location));
										// Advanced in both branches, so the status row always
										// comes after the ID or location slot.
										offset += _TextHeight + _TextOffset;
										if (!m_Player.IsAccount) {
											// Seeded here so Update does not see a table change on
											// the first frame; the field starts at
											// UInt64.MaxValue.
											m_TableID = m_Player.InGameTableID;
											m_StateNode = CreateInfoNode("Status",
																			new Rect(0, offset, RectInLCS.width, _TextHeight),
																			UIRender.GetStyle("profile_state"),
																			_IconSize,
																			GetStateText(m_State = m_Player.GetState(), m_Player.InGameTable, m_LastLogin = m_Player.LastLogin),
																			UIRender.GetStyle("profile_state"));
										}
									}

	/// <summary>
	/// The icon is centred vertically in the row, and the text starts one row height plus 5 to the
	/// right, treating the icon slot as square. The text node is returned so Update can rewrite it,
	/// with a default style when none is passed.
	/// </summary>
	UIText							CreateInfoNode(string _ID, Rect _Rect, UIStyle _Icon, float _IconSize, string _Value, UIStyle _TextStyle = null) {
										UIImage.Create(	this,
														_ID + ".icon",
														new Rect(_Rect.x, _Rect.y + (_Rect.height - _IconSize) / 2, _IconSize, _IconSize),
														_Icon);
										return UIText.Create(	this,
																_ID + ".text",
																new Rect(_Rect.x + _Rect.height + 5, _Rect.y, _Rect.width - _Rect.height, _Rect.height),
																_Value,
																_TextStyle == null ? UIRender.GetStyle("menu_friend_profile_info") : _TextStyle);
									}

	void							CopyIDToClipBoard(UInt64 _PlayerID) {
										string value = Utility.GetConvertedUserID(_PlayerID.ToString());
										HWUtils.CopyToClipboard(value);
										// m_IDCopyTime starts at -1, so a copy shows the
										// notification once Time.time exceeds 4; later copies show
										// it only if more than 5 seconds passed since the last one
										// shown, though the ID is copied every time.
										if (Time.time - m_IDCopyTime > ID_NOTIFICATION_INTERVAL) {
											NotificationManager.instance.CreateModalNotificaiton(	UINotificationUtility.ContentStyle,
																									(UINotification _Notification) => {
																										UINotificationUtility.CreateTitle(_Notification, Language.Format("CLIPBOARD_NOTIFICATION", value).ToUpperInvariant());
																										UINotificationUtility.AlignContent(_Notification);
																									});
											m_IDCopyTime = Time.time;
										}
									}

	string							GetLocationText(string _Location) {
										string locationText = _Location.ToUpperInvariant();
										// An empty location falls back to the localized unknown
										// text.
										if (string.IsNullOrEmpty(locationText))
											locationText = Language.Get("PROFILE_LOCATION_UNKNOWN").ToUpperInvariant();
										return locationText;
									}

	string							GetAmountText(double _Amount) {
										return Utility.ToDisplayCurrencyString(_Amount, false, false, true, true, false);
									}

	string							GetStateText(PlayerInfo.State _State, TableInfo _Table, DateTime _LastLogin) {
										string		stateText;
										string		stateColor;

										stateText = string.Empty;
										// In game the text is the game title and buy-in of the
										// given table; any state other than the three listed
										// leaves the text empty.
										switch (_State) {
											case PlayerInfo.State.InGame:	stateText = string.Format("{0} {1}", Account.instance.GetTitleByGameID(_Table.GameID), _Table.BuyinToString()); break;
											case PlayerInfo.State.Lobby:	stateText = Language.Get("PROFILE_PLAYER_STATUS_LOBBY"); break;
											case PlayerInfo.State.Offline:	stateText = PlayerInfo.LastLoginToString(_LastLogin); break;
										}
										// InGame gets one colour and every other state another,
										// applied through font markup around the upper-case text.
										stateColor = _State == PlayerInfo.State.InGame ? "6CA449FF" : "FFFFFFA2";
										return string.Format("<font color=#{0}>{1}</font>", stateColor, stateText.ToUpperInvariant());
									}

	string							GetGoldText(double _Coins) {
										return Language.Format("PROFILE_COINS_OF_PLAYER", Utility.ToDisplayCurrencyString(_Coins, false, false, true, false, false)).ToUpperInvariant();
									}
	//
	PlayerInfo						m_Player;
	UIText							m_AmountNode;
	double							m_Amount;
	UIText							m_GoldNode;
	double							m_Gold;
	UIText							m_StateNode;
	PlayerInfo.State				m_State;
	DateTime						m_LastLogin;
	UIText							m_LocationNode;
	string							m_Location;
	/// <summary>
	/// MaxValue marks that no table ID has been read yet.
	/// </summary>
	UInt64							m_TableID = UInt64.MaxValue;
	float							m_IDCopyTime = -1;
}
