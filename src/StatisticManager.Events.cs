/*
 * Each method turns its arguments into name and value pairs for LogEvent, which queues one JSON
 * event. Model objects are cut down to IDs, counts, flags or their ToString text first. LogEvent
 * skips any pair whose value is null, so a null model argument usually drops its key from the
 * event, though a few methods send 0 instead. The banner watcher list is the only state kept here,
 * and register and unregister must be paired for the logged watcher count to stay right.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The statistic events whose arguments are the game's own model: players, tables, banners, the
/// store, tournaments, slots and roulette bets.
/// </summary>
public partial class StatisticManager
{
	/// <summary>
	/// Banners registered now, matched with Equals; the count after each change is logged with the
	/// event.
	/// </summary>
	private readonly List<object> m_BannerWatchers = new List<object>();

	/// <summary>
	/// A banner on screen registers itself so that the time it stays shown is counted.
	/// </summary>
	public void RegisterBannerInStatisticWatchers(object _Banner)
	{
		// A null or already registered banner is ignored, so registering the same banner twice
		// logs banner_shown once and does not raise the count.
		if (_Banner != null && !m_BannerWatchers.Contains(_Banner))
		{
			m_BannerWatchers.Add(_Banner);
			// The count is read after the add, so registering the first banner logs watchers 1.
			LogEvent("banner_shown", "banner", _Banner.GetType().Name, "watchers", m_BannerWatchers.Count);
		}
	}

	public void UnregisterBannerFromStatisticWatchers(object _Banner)
	{
		// Remove returns false for a banner never registered, null included, so nothing is logged
		// and GetType is never reached on null; hiding the last banner logs watchers 0.
		if (m_BannerWatchers.Remove(_Banner))
			LogEvent("banner_hidden", "banner", _Banner.GetType().Name, "watchers", m_BannerWatchers.Count);
	}

	public static void LogBannerStats(BannerStatsEventType _Type, string _PlaceID, string _BannerID, string _BannerName, double _Price, string _Currency, BannerEventState _State, long _FinishTime)
	{
		// Enum arguments such as _Type and _State are logged by name, because LogEvent turns every
		// Enum value into its ToString text.
		LogEvent("banner_stats", "type", _Type, "place", _PlaceID, "banner_id", _BannerID, "banner", _BannerName, "price", _Price, "currency", _Currency, "state", _State, "finish_time", _FinishTime);
	}

	public static void LogGlobalSaleBannerStats(BannerStatsEventType _Type, string _PlaceID, DateTime _SaleTimeOver, string _SaleID)
	{
		// The sale's end goes through Utility.ConvertToUnixMilliTimeStamp, the same conversion
		// LogEvent uses for the event's own time.
		LogEvent("global_sale_banner_stats", "type", _Type, "place", _PlaceID, "finish_time", Utility.ConvertToUnixMilliTimeStamp(_SaleTimeOver), "sale", _SaleID);
	}

	public static void LogTierSaleBannerStats(BannerStatsEventType _Type, string _PlaceID, DateTime _SaleTimeOver, string _ItemID)
	{
		LogEvent("tier_sale_banner_stats", "type", _Type, "place", _PlaceID, "finish_time", Utility.ConvertToUnixMilliTimeStamp(_SaleTimeOver), "item", _ItemID);
	}

	public static void LogNewsFeedCustomBannerStats(BannerStatsEventType _Type, AdvertisingManager.NewsFeed _Ad)
	{
		// A null ad leaves the ad key out of the event, while type is still sent.
		LogEvent("news_feed_custom_banner_stats", "type", _Type, "ad", _Ad == null ? null : _Ad.ToString());
	}

	public static void LogNewsFeedCustomCategorySelected(AdvertisingManager.NewsFeed _Ad)
	{
		LogEvent("news_feed_custom_category_selected", "ad", _Ad == null ? null : _Ad.ToString());
	}

	public static void LogNewsFeedCategorySelected(ServerEventType _Category, DateTime _SaleTimeOver)
	{
		LogEvent("news_feed_category_selected", "category", _Category, "finish_time", Utility.ConvertToUnixMilliTimeStamp(_SaleTimeOver));
	}

	public static void LogNewsFeedState(IEnumerable<object> _Categories, ServerEventType _Current)
	{
		// Each category is sent as its ToString text, so the list serializes as strings whatever
		// the category objects are.
		LogEvent("news_feed_state", "categories", _Categories.Select(_Category => _Category.ToString()).ToList(), "current", _Current);
	}

	public static void LogNewsFeedTournamentsSelected(params TournamentInfo[] _Tournaments)
	{
		// Null entries are skipped; with no tournaments an empty list is still sent, since an
		// empty list is not null.
		LogEvent("news_feed_tournaments_selected", "tournaments", _Tournaments.Where(_Info => _Info != null).Select(_Info => _Info.ID.ToString()).ToList());
	}

	public static void LogGameSwitched(GameID _From, GameID _To)
	{
		LogEvent("game_switched", "from", _From, "to", _To);
	}

	public static void LogGameStartedOnTable(GameID _Game, int _TablesCount, MultiviewSlot _Slot)
	{
		LogEvent("game_started_on_table", "game", _Game, "tables", _TablesCount, "slot", _Slot);
	}

	public static void LogOpenStore(StoreItem.ItemType _Page)
	{
		LogEvent("open_store", "page", _Page);
	}

	public static void LogPersonalOffer(PersonalOffer _Offer, List<StorePack> _Packs)
	{
		// A null offer drops the offer key, but missing packs are sent as 0 rather than left out.
		LogEvent("personal_offer", "offer", _Offer == null ? null : _Offer.OfferID.ToString(), "packs", _Packs == null ? 0 : _Packs.Count);
	}

	public static void LogPurchaseBonusOffer(PurchaseBonus _Bonus)
	{
		// A null bonus is sent as progress 0 instead of dropping the key.
		LogEvent("purchase_bonus_offer", "progress", _Bonus == null ? 0 : _Bonus.CurrentProgress);
	}

	public static void LogMarathonBonusOffer(MarathonBonus _Bonus)
	{
		LogEvent("marathon_bonus_offer", "bonus", _Bonus == null ? null : _Bonus.ToString());
	}

	public static void LogDailyBonus3Show(bool _AutoOpened, MarathonPrize[] prizes, MarathonPrize prizedNow, TimeSpan deltaUntilNextClaim)
	{
		// Only whether a prize can be claimed now is sent, not the prize; the wait is truncated to
		// whole milliseconds, so 1.5 hours gives 5400000.
		LogEvent("daily_bonus_show", "auto", _AutoOpened, "prizes", prizes == null ? 0 : prizes.Length, "prized_now", prizedNow != null, "next_claim_ms", (long)deltaUntilNextClaim.TotalMilliseconds);
	}

	public static void LogDailyBonus3Hide(UIMarathon.CloseType _CloseType)
	{
		LogEvent("daily_bonus_hide", "close", _CloseType);
	}

	public static void LogCollectionState(PlayerInfo _Player, double _TimeLeftMilliseconds, ulong _CollectionTypeID, double _Reward)
	{
		// The cast truncates toward zero, so 1234.9 ms left is logged as 1234.
		LogEvent("collection_state", "player", _Player == null ? null : _Player.ID.ToString(), "time_left_ms", (long)_TimeLeftMilliseconds, "collection", _CollectionTypeID, "reward", _Reward);
	}

	public static void LogUIProfilePageOpen(PlayerInfo _Player, Table _Table, string _Page, bool _FromTable = false, bool _Own = false)
	{
		// Only whether a table is given is logged, not the table itself.
		LogEvent("ui_profile_page_open", "player", _Player == null ? null : _Player.ID.ToString(), "at_table", _Table != null, "page", _Page, "from_table", _FromTable, "own", _Own);
	}

	public static void LogUIProfileEvent(PlayerInfo _Player, Table _Table, string _Action)
	{
		LogEvent("ui_profile_event", "player", _Player == null ? null : _Player.ID.ToString(), "at_table", _Table != null, "action", _Action);
	}

	public static void LogMessageThreadShown(MessageThread _Thread)
	{
		LogEvent("message_thread_shown", "thread", _Thread == null ? null : _Thread.ToString());
	}

	public static void LogInviteSocialFriend(string _SocialName, SocialFriend _Friend)
	{
		LogEvent("invite_social_friend", "social", _SocialName, "friend", _Friend == null ? null : _Friend.ToString());
	}

	public static void LogSocialInviteButton(string _SocialName, SocialFriend _Friend)
	{
		LogEvent("social_invite_button", "social", _SocialName, "friend", _Friend == null ? null : _Friend.ToString());
	}

	public static void LogTableNotification(ServerEventType _Type)
	{
		LogEvent("table_notification", "type", _Type);
	}

	public static void LogTableNotificationAction(ServerEventType _Type)
	{
		LogEvent("table_notification_action", "type", _Type);
	}

	public static void LogVideoOfferEvent(VideoProvider.Status _Status, string _Provider)
	{
		LogEvent("video_offer", "status", _Status, "provider", _Provider);
	}

	public static void LogMakeBetWithAnonce(string _Anonce, double _ChipCost, ChipType _ChipType)
	{
		LogEvent("make_bet_anonce", "anonce", _Anonce, "cost", _ChipCost, "chip", _ChipType);
	}

	public static void LogRuletteBets(long _Amount, Cell _FromCell, Cell _Cell)
	{
		// Each cell is logged as the string of Cell.GetHashForCellTypes over its bet types; a null
		// cell leaves its key out.
		LogEvent("roulette_bets", "amount", _Amount, "from", _FromCell == null ? null : Cell.GetHashForCellTypes(_FromCell.Types).ToString(), "cell", _Cell == null ? null : Cell.GetHashForCellTypes(_Cell.Types).ToString());
	}

	public static void LogSlotsAddBetClicked(SlotsType _Slots, string _CategoryID, long _Bet)
	{
		// The slots events share one shape: the machine, the category and the value passed in.
		LogEvent("slots_add_bet", "slots", _Slots, "category", _CategoryID, "bet", _Bet);
	}

	public static void LogSlotsRemoveBetClicked(SlotsType _Slots, string _CategoryID, long _Bet)
	{
		LogEvent("slots_remove_bet", "slots", _Slots, "category", _CategoryID, "bet", _Bet);
	}

	public static void LogSlotsMaxBetClicked(SlotsType _Slots, string _CategoryID, long _Bet)
	{
		LogEvent("slots_max_bet", "slots", _Slots, "category", _CategoryID, "bet", _Bet);
	}

	public static void LogSlotsPaytableClicked(SlotsType _Slots, string _CategoryID, int _Page)
	{
		LogEvent("slots_paytable", "slots", _Slots, "category", _CategoryID, "page", _Page);
	}

	public static void LogSlotsJackotTableStateChanging(SlotsType _Slots, string _CategoryID, bool _ShowStars, bool _ShowPayouts)
	{
		LogEvent("slots_jackpot_table", "slots", _Slots, "category", _CategoryID, "stars", _ShowStars, "payouts", _ShowPayouts);
	}
}
