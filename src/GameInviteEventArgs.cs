/*
 * Models a friend's game invitation as a server event, shown either as a news-feed row or as a
 * popup over a table. HasValidView gates both views: the invite must be recent, its game must be
 * in the app or enabled, and no view of the invited table may already be open. MainText carries
 * the inviter's nick, and InfoText joins the Name and BuyinInfo lookups into the secondary line.
 * Play is the action of both views; it removes this event from the event manager and then opens
 * the table, unless a view of it already exists.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class GameInviteEventArgs : ServerEventArgs
{
	public GameInviteEventArgs()
	{
	}

	/// <summary>
	/// The event date is taken as DateTime.Now here, and HasValidView measures the invite timeout
	/// from it.
	/// </summary>
	public GameInviteEventArgs(bool _Offline, TableInfo _Table, PlayerInfo _Player) : base(_Offline, DateTime.Now)
	{
		this.PlayerInfo = _Player;
		this.TableInfo = _Table;
	}

	[XmlIgnore]
	public override ServerEventType Type
	{
		get
		{
			return ServerEventType.Friends;
		}
	}

	[XmlIgnore]
	public override int GroupId
	{
		get
		{
			return 3;
		}
	}

	public PlayerInfo PlayerInfo { get; set; }

	public TableInfo TableInfo { get; set; }

	private bool IsGameInApp
	{
		get
		{
			// True only when the table's game is in the app's configured game list; a null
			// TableInfo gives false.
			return this.TableInfo != null && AppConfig.GAMES_ID.Contains(this.TableInfo.GameID);
		}
	}

	private bool IsGameEnabled
	{
		get
		{
			return this.TableInfo != null && Account.instance.IsGameEnabled(this.TableInfo.GameID, true);
		}
	}

	private PokerPartyType PartyType
	{
		get
		{
			PokerTableInfo pokerTableInfo = this.TableInfo as PokerTableInfo;
			// Non-poker tables, and poker tables of other subtypes, report PokerPartyType.None.
			return (pokerTableInfo == null) ? PokerPartyType.None : pokerTableInfo.PartyType;
		}
	}

	private bool IsTableExist
	{
		get
		{
			// Slots views are matched by slots type and category rather than by the TableInfo
			// itself; every other game asks HasTableView with the TableInfo directly.
			if (this.TableInfo != null && this.TableInfo.GameID == GameID.SLOTS)
			{
				return TableManager.Instance.HasTableView((Table table) => {

					var slots = table as Slots;
					var slotsType = SlotsUtils.GetSupportedSlotsType(this.TableInfo as SlotsTableInfo);
					var categoryID = (this.TableInfo != null) ? this.TableInfo.CategoryID : null;
					// The predicate rejects a view that is not Slots, an unsupported slots type,
					// or an empty category, so such invites never count as already open.
					if (slots.IsNULL() || slotsType == SlotsType.INVALID || string.IsNullOrEmpty(categoryID))
					{
						return false;
					}
					return slots.SlotsType == slotsType && slots.CategoryID == categoryID;
				});
			}
			return TableManager.Instance.HasTableView(this.TableInfo);
		}
	}

	private string Name
	{
		get
		{
			// Expects a non-null TableInfo. The checks run in order: party, then slots, then
			// tournament desk types, then the plain game title. For example, a roulette sit-and-go
			// gets ROULETTE_SITNGO_TITLE, and a poker shootout round 2 gets the shootout title. A
			// tournament with any other desk type falls through to the game title.
			if (this.TableInfo.IsParty)
			{
				PartyData partyData = TournamentManager.Instance.GetPartyData(this.PartyType);
				// Without party data, the upper-cased enum name of the party type is used instead.
				return (partyData == null) ? this.PartyType.ToString().ToUpperInvariant() : partyData.ShortTitle.ToUpperInvariant();
			}
			if (this.TableInfo.GameID == GameID.SLOTS)
			{
				SlotsTableInfo slotsTableInfo = this.TableInfo as SlotsTableInfo;
				if (slotsTableInfo != null)
				{
					return SlotsUtils.GetSlotsNameByType(slotsTableInfo.SlotsType);
				}
			}
			if (this.TableInfo.IsTournament)
			{
				switch (this.TableInfo.DeskType)
				{
				case DeskType.SITNGO:
					if (this.TableInfo.GameID == GameID.ROULETTE)
					{
						return Language.Get("ROULETTE_SITNGO_TITLE", false, null);
					}
					return Language.Get("TOURNAMENTS_SITNGO_TITLE", false, null);

				case DeskType.SHOOTOUT_ROUND_1:
				case DeskType.SHOOTOUT_ROUND_2:
				case DeskType.SHOOTOUT_ROUND_3:
					return Language.Get("TOURNAMENTS_SHOOTOUT_TITLE", false, null);
				}
			}
			return Account.instance.GetTitleByGameID(this.TableInfo.GameID);
		}
	}

	private string BuyinInfo
	{
		get
		{
			// Only games in the app get buy-in text. For other games this returns empty, so
			// InfoText becomes Name followed by a trailing space.
			if (this.IsGameInApp)
			{
				if (this.TableInfo.IsTournament)
				{
					switch (this.TableInfo.GameID)
					{
					case GameID.POKER:
					{
						// The poker branch casts directly, so it expects a poker tournament's
						// TableInfo to be a PokerTournamentTableInfo; the roulette branch likewise
						// expects a tournament category.
						PokerTournamentTableInfo pokerTournamentTableInfo = (PokerTournamentTableInfo)this.TableInfo;
						return Language.Format("NOTIFICATION_TOURNAMENT_BUYIN_FEE", new object[]
						{
							Utility.ToDisplayCurrencyString((double)pokerTournamentTableInfo.TournamentBuyIn, false, false, true, true, false),
							Utility.ToDisplayCurrencyString((double)pokerTournamentTableInfo.TournamentFee, false, false, true, true, false)
						});
					}
					case GameID.ROULETTE:
					{
						ITournamentCategory tournamentCategory = (ITournamentCategory)((RouletteTableInfo)this.TableInfo).Category;
						return Language.Format("NOTIFICATION_TOURNAMENT_BUYIN_FEE", new object[]
						{
							Utility.ToDisplayCurrencyString((double)tournamentCategory.TournamentBuyIn, false, false, true, true, false),
							Utility.ToDisplayCurrencyString((double)tournamentCategory.TournamentFee, false, false, true, true, false)
						});
					}
					}
				}
				// Covers non-tournament tables, and tournaments of games other than poker and
				// roulette.
				return this.TableInfo.BuyinToString();
			}
			return string.Empty;
		}
	}

	private string MainText
	{
		get
		{
			return Language.Format("NOTIFICATION_MESSAGE_INVITE_PLAY_WITH", new object[]
			{
				this.PlayerInfo.Nick
			});
		}
	}

	private string InfoText
	{
		get
		{
			return this.Name + " " + this.BuyinInfo;
		}
	}

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style, int _Index)
	{
		if (!this.HasValidView(_Style))
		{
			return null;
		}
		switch (_Style)
		{
		case UIContentStyle.NewsFeed:
			return this.CreateNewsFeedView(_Group, _Rect, _Index);
		case UIContentStyle.Table:
		{
			// The Table style is a compact popup with the inviter's avatar inline and Play as its
			// tap action.
			PopupNotificationConfig notification = new PopupNotificationConfig
			{
				EventType = this.Type,
				Action = new Action(this.Play),
				BackgroundStyle = PopupNotificationConfig.DefaultStyle,
				ImageType = PopupNotificationConfig.IconType.INLINE_AVATAR,
				PlayerInfo = this.PlayerInfo,
				NameText = this.MainText,
				SecondaryText = this.InfoText,
				NameTextStyle = PopupNotificationConfig.NameTextStyleLeft,
				SecondaryTextStyle = PopupNotificationConfig.SecondaryTextStyleLeftOrange
			};
			return UIPopupNotification.Create(_Group, "game_invite_notification", _Rect, notification);
		}
		}
		return null;
	}

	public override bool HasValidView(UIContentStyle _Style)
	{
		// Every condition must hold. For example, with a remote timeout of 300 and an invite 400
		// seconds old, the elapsed-time check fails and no view is shown.
		return (_Style == UIContentStyle.NewsFeed || _Style == UIContentStyle.Table) && !this.IsTableExist && (DateTime.Now - this.Date).TotalSeconds < (double)RemoteConfig.GameInviteInNewsFeedTimeout && (this.IsGameInApp || this.IsGameEnabled) && base.HasValidView(_Style);
	}

	private UINode CreateNewsFeedView(UINode _Group, Rect _SuggestedRect, int _IndexInList)
	{
		// The row is fixed at 120 high; the 88-pixel avatar is centred vertically at y = 0.5 *
		// (120 - 88) = 16.
		UINode content = UINode.Create(_Group, "content", new Rect(_SuggestedRect.x, _SuggestedRect.y, _SuggestedRect.width, 120f), false);
		UINewsFeedUtility.CreateFriendAvatar(content, new Rect(17f, 0.5f * (content.Rect.height - 88f), 88f, 88f), this.PlayerInfo);
		string text = Language.Get("NOTIFICATION_MESSAGE_PLAY", false, null).ToUpperInvariant();
		UIStyle style = UIRender.GetStyle("events_box_accept_button");
		float labelWidth = style.CalcWidth(text);
		// Button width is the label width plus 100, clamped to 100..208. For example, a 60-wide
		// label gives 160, and a 150-wide label gives 208.
		float buttonWidth = Mathf.Clamp(100f + labelWidth, 100f, 208f);
		// The button sits at x = row width - buttonWidth - 25 and is buttonWidth + 14 wide,
		// leaving an 11-pixel right margin.
		UIButton.Create(content, "button", new Rect(content.Rect.width - buttonWidth - 14f - 11f, 31f, buttonWidth + 14f, 62f), text, style, new Action(this.Play), null);
		// The text column starts at x = 120 and is row width - buttonWidth - 162 wide, so it ends
		// to the left of the button.
		UINode textColumn = UINode.Create(content, "content", new Rect(120f, 10f, content.Rect.width - (24f + buttonWidth) - 138f, 100f), false);
		UIStyle titleStyle = UIRender.GetStyle("news_feed_game_invite_title");
		UISize titleSize = (UISize)titleStyle.CalcSize(this.MainText, textColumn.Rect.width, false);
		// The title height is capped at 70 and centred with 36 pixels reserved for the info line.
		// For example, a 40-high title gives y = 0.5 * (100 - 36 - 40) = 12.
		float titleY = 0.5f * (textColumn.Rect.height - 26f - 10f - Mathf.Min(titleSize.height, 70f));
		UIText titleText = UIText.Create(textColumn, "text", new Rect(0f, titleY, textColumn.Rect.width, Mathf.Min(titleSize.height, 70f)), this.MainText, titleStyle, false, null);
		// The info text starts right under the title and takes the rest of the column height.
		UIText infoText = UIText.Create(textColumn, "text", new Rect(0f, titleText.Rect.yMax, textColumn.Rect.width, textColumn.Rect.height - titleText.Rect.yMax), this.InfoText, UIRender.GetStyle("news_feed_game_invite_text"), false, null);
		// Every row after the first in the list is dimmed to 0.8 alpha.
		if (_IndexInList > 0)
		{
			titleText.Alpha = (infoText.Alpha = 0.8f);
		}
		return content;
	}

	private void Play()
	{
		// Removes this exact instance by reference before the table check, so the invite
		// disappears even when the table turns out to be already open.
		EventManager.Instance.ReadAndRemoveEvents<GameInviteEventArgs>(this.Type, true, (GameInviteEventArgs _Args) => {
			return _Args == this;
		});
		if (this.IsTableExist)
		{
			return;
		}
		// Observe gets MenuMain.Instantiate as its action and the FRIEND_INVITE location.
		TableManager.Instance.Observe(this.TableInfo, new Action(MenuMain.Instantiate), new ExternalApp.Location?(ExternalApp.Location.FRIEND_INVITE), null);
	}
}
