/*
 * Each event here is paired with a static Invoke method, which is the only way code outside
 * EventSink can raise it, since C# lets a type invoke its field-like events only from inside
 * itself. Each method passes its argument through unchanged. Raising uses ?., so with no
 * subscribers the call does nothing and callers need no null check.
 */
using Network;

/// <summary>
/// Account, store, social and news-feed events raised from server notifications and managers.
/// </summary>
public static partial class EventSink
{
	#region Account

	/// <summary>
	/// The ?. reads the delegate once, so a handler that removes itself or another during a raise
	/// still leaves this raise calling the handlers present when it began.
	/// </summary>
	public static event BalanceUpdateEventHandler BalanceUpdate;
	public static void InvokeBalanceUpdate(BalanceUpdateEventsArgs _Args) { BalanceUpdate?.Invoke(_Args); }

	/// <summary>
	/// Handlers run synchronously in subscription order; by the time InvokeProfileUpdate returns,
	/// every one has finished.
	/// </summary>
	public static event ProfileUpdateEventHandler ProfileUpdate;
	public static void InvokeProfileUpdate(ProfileUpdateEventsArgs _Args) { ProfileUpdate?.Invoke(_Args); }

	/// <summary>
	/// An exception from one handler skips the handlers after it and propagates to the code that
	/// called the Invoke method.
	/// </summary>
	public static event ExperienceUpdatedEventHandler ExperienceUpdated;
	public static void InvokeExperienceUpdated(ExperienceUpdatedEventArgs _Args) { ExperienceUpdated?.Invoke(_Args); }

	/// <summary>
	/// As a static event it keeps each subscribed handler, and the object that handler belongs to,
	/// reachable until the handler is removed with -=.
	/// </summary>
	public static event LevelEarnedEventHandler LevelEarned;
	public static void InvokeLevelEarned(LevelEarnedEventArgs _Args) { LevelEarned?.Invoke(_Args); }

	/// <summary>
	/// A handler added twice is called twice per raise, and each -= removes only one of its
	/// occurrences.
	/// </summary>
	public static event StatsUpdatedEventHandler StatsUpdated;
	public static void InvokeStatsUpdated(StatsUpdatedEventArgs _Args) { StatsUpdated?.Invoke(_Args); }

	public static event ApplyStoreEventHandler ApplyStore;
	/// <summary>
	/// The only event in this region raised without an argument; its handlers learn nothing beyond
	/// the fact that it was raised.
	/// </summary>
	public static void InvokeApplyStore() { ApplyStore?.Invoke(); }

	public static event PurchaseSuccessEventHandler PurchaseSuccess;
	/// <summary>
	/// Success and failure carry the same args type; which event fires, not the args, tells a
	/// handler the outcome.
	/// </summary>
	public static void InvokePurchaseSuccess(PurchaseEventArgs _Args) { PurchaseSuccess?.Invoke(_Args); }

	public static event PurchaseFailedEventHandler PurchaseFailed;
	public static void InvokePurchaseFailed(PurchaseEventArgs _Args) { PurchaseFailed?.Invoke(_Args); }

	/// <summary>
	/// Raising this does not raise PurchaseBonusRankCompleted, nor the reverse; a listener that
	/// needs both subscribes to both.
	/// </summary>
	public static event PurchaseBonusUpdatedHandler PurchaseBonusUpdated;
	public static void InvokePurchaseBonusUpdated(PurchaseBonusUpdatedEventArgs _Args) { PurchaseBonusUpdated?.Invoke(_Args); }

	public static event PurchaseBonusRankCompletedHandler PurchaseBonusRankCompleted;
	public static void InvokePurchaseBonusRankCompleted(PurchaseBonusRankCompletedEventArgs _Args) { PurchaseBonusRankCompleted?.Invoke(_Args); }

	public static event MarathonCampUpdatedEventHandler MarathonCampUpdated;
	public static void InvokeMarathonCampUpdated(MarathonCampUpdatedEventArgs _Args) { MarathonCampUpdated?.Invoke(_Args); }

	public static event MarathonBonusDayCompletedHandler MarathonBonusDayCompleted;
	public static void InvokeMarathonBonusDayCompleted(MarathonBonusDayCompletedEventArgs _Args) { MarathonBonusDayCompleted?.Invoke(_Args); }

	public static event SaleStartedEventHandler SaleStarted;
	public static void InvokeSaleStarted(SaleStartedEventArgs _Args) { SaleStarted?.Invoke(_Args); }

	public static event SaleFinishedEventHandler SaleFinished;
	public static void InvokeSaleFinished(SaleFinishedEventArgs _Args) { SaleFinished?.Invoke(_Args); }

	public static event SpecialOfferStartedEventHandler SpecialOfferStarted;
	public static void InvokeSpecialOfferStarted(SpecialOfferStartedEventArgs _Args) { SpecialOfferStarted?.Invoke(_Args); }

	public static event WelcomeBonusReceivedHandler WelcomeBonusReceived;
	public static void InvokeWelcomeBonusReceived(WelcomeBonusReceivedEventArgs _Args) { WelcomeBonusReceived?.Invoke(_Args); }

	/// <summary>
	/// The four Bought events each have their own delegate and args types, so a handler is written
	/// for one kind of purchase only.
	/// </summary>
	public static event BoughtChipsEventHandler BoughtChips;
	public static void InvokeBoughtChips(BoughtChipsEventArgs _Args) { BoughtChips?.Invoke(_Args); }

	public static event BoughtGoldEventHandler BoughtGold;
	public static void InvokeBoughtGold(BoughtGoldEventArgs _Args) { BoughtGold?.Invoke(_Args); }

	public static event BoughtLotteryTicketsEventHandler BoughtLotteryTickets;
	public static void InvokeBoughtLotteryTickets(BoughtLotteryTicketsEventArgs _Args) { BoughtLotteryTickets?.Invoke(_Args); }

	public static event BoughtVipEventHandler BoughtVip;
	public static void InvokeBoughtVip(BoughtVipEventArgs _Args) { BoughtVip?.Invoke(_Args); }

	public static event EarnedChipsEventHandler EarnedChips;
	public static void InvokeEarnedChips(EarnedChipsEventArgs _Args) { EarnedChips?.Invoke(_Args); }

	public static event ChipsGiftedEventHandler ChipsGifted;
	public static void InvokeChipsGifted(ChipsGiftedEventArgs _Args) { ChipsGifted?.Invoke(_Args); }

	public static event EverydayLotteryEventHandler EverydayLottery;
	public static void InvokeEverydayLottery(EverydayLotteryEventArgs _Args) { EverydayLottery?.Invoke(_Args); }

	public static event InviteBonusEventHandler InviteBonus;
	public static void InvokeInviteBonus(InviteBonusEventArgs _Args) { InviteBonus?.Invoke(_Args); }

	public static event LossbonusEventHandler Lossbonus;
	public static void InvokeLossbonus(LossbonusEventArgs _Args) { Lossbonus?.Invoke(_Args); }

	public static event OfferCompleteEventHandler OfferComplete;
	public static void InvokeOfferComplete(OfferCompleteEventArgs _Args) { OfferComplete?.Invoke(_Args); }

	public static event GiftReceivedEventHandler GiftReceived;
	public static void InvokeGiftReceived(GiftReceivedEventArgs _Args) { GiftReceived?.Invoke(_Args); }

	public static event GiftOfferEventHandler GiftOffer;
	public static void InvokeGiftOffer(GiftOfferEventArgs _Args) { GiftOffer?.Invoke(_Args); }

	public static event GameInviteEventHandler GameInvite;
	public static void InvokeGameInvite(GameInviteEventArgs _Args) { GameInvite?.Invoke(_Args); }

	public static event BroadcastEventHandler Broadcast;
	public static void InvokeBroadcast(BroadcastEventArgs _Args) { Broadcast?.Invoke(_Args); }

	public static event ServerMessageEventHandler ServerMessage;
	public static void InvokeServerMessage(ServerMessageEventArgs _Args) { ServerMessage?.Invoke(_Args); }

	public static event PlayerHelpEventHandler PlayerHelp;
	public static void InvokePlayerHelp(PlayerHelpEventArgs _Args) { PlayerHelp?.Invoke(_Args); }

	public static event CampRewardEventHandler CampReward;
	public static void InvokeCampReward(CampRewardEventArgs _Args) { CampReward?.Invoke(_Args); }

	public static event AchievementGotEventHandler AchievementGot;
	public static void InvokeAchievementGot(AchievementGotEventArgs _Args) { AchievementGot?.Invoke(_Args); }

	public static event CollectionStateUpdatedEventHandler CollectionStateUpdated;
	public static void InvokeCollectionStateUpdated(CollectionStateUpdatedEventArgs _Args) { CollectionStateUpdated?.Invoke(_Args); }

	public static event QuestUpdatedEventHandler QuestUpdated;
	public static void InvokeQuestUpdated(QuestUpdatedEventArgs _Args) { QuestUpdated?.Invoke(_Args); }

	public static event QuestsNewDayStartedEventHandler QuestsNewDayStarted;
	public static void InvokeQuestsNewDayStarted(QuestsNewDayStartedEventArgs _Args) { QuestsNewDayStarted?.Invoke(_Args); }

	/// <summary>
	/// FriendOnline and FriendStatusChanged are separate events; raising one never raises the
	/// other.
	/// </summary>
	public static event FriendOnlineEventHandler FriendOnline;
	public static void InvokeFriendOnline(FriendOnlineEventArgs _Args) { FriendOnline?.Invoke(_Args); }

	public static event FriendStatusChangedEventHandler FriendStatusChanged;
	public static void InvokeFriendStatusChanged(FriendStatusChangedEventArgs _Args) { FriendStatusChanged?.Invoke(_Args); }

	public static event FriendshipRequestEventHandler FriendshipRequest;
	public static void InvokeFriendshipRequest(FriendshipRequestEventArgs _Args) { FriendshipRequest?.Invoke(_Args); }

	public static event AcceptedAsBuddyEventHandler AcceptedAsBuddy;
	public static void InvokeAcceptedAsBuddy(AcceptedAsBuddyEventArgs _Args) { AcceptedAsBuddy?.Invoke(_Args); }

	public static event MessageReceiveEventHandler MessageReceive;
	public static void InvokeMessageReceive(MessageReceiveEventArgs _Args) { MessageReceive?.Invoke(_Args); }

	public static event MessageEnqueueEventHandler MessageEnqueue;
	/// <summary>
	/// Raised with the same MessageReceiveEventArgs type as MessageReceive, so one handler method
	/// with a matching signature could serve both events.
	/// </summary>
	public static void InvokeMessageEnqueue(MessageReceiveEventArgs _Args) { MessageEnqueue?.Invoke(_Args); }

	/// <summary>
	/// Subscribers use the event name NewTableCategoryAvaialbe, while raisers call
	/// InvokeNewTableCategoryAvailabe; the two names are spelled differently.
	/// </summary>
	public static event NewTableCategoryAvailableEventHandler NewTableCategoryAvaialbe;
	public static void InvokeNewTableCategoryAvailabe(NewTableCategoryAvailableEventArgs _Args) { NewTableCategoryAvaialbe?.Invoke(_Args); }

	public static event WeeklyTournamentInviteEventHandler WeeklyTournamentInvite;
	public static void InvokeWeeklyTournamentInvite(WeeklyTournamentInviteEventArgs _Args) { WeeklyTournamentInvite?.Invoke(_Args); }

	public static event WeeklyTournamentLostRankEventHandler WeeklyTournamentLostRank;
	public static void InvokeWeeklyTournamentLostRank(WeeklyTournamentLostRankEventArgs _Args) { WeeklyTournamentLostRank?.Invoke(_Args); }

	public static event WeeklyTournamentFinishedEventHandler WeeklyTournamentFinished;
	public static void InvokeWeeklyTournamentFinished(WeeklyTournamentFinishedEventArgs _Args) { WeeklyTournamentFinished?.Invoke(_Args); }

	public static event BoostTournamentInviteEventHandler BoostTournamentInvite;
	public static void InvokeBoostTournamentInvite(BoostTournamentInviteEventArgs _Args) { BoostTournamentInvite?.Invoke(_Args); }

	/// <summary>
	/// MTTInvite and MTTInviteToTable are separate events with their own args types; raising one
	/// leaves the other's handlers untouched.
	/// </summary>
	public static event MTTInviteEventHandler MTTInvite;
	public static void InvokeMTTInvite(MTTInviteEventArgs _Args) { MTTInvite?.Invoke(_Args); }

	public static event MTTInviteToTableEventHandler MTTInviteToTable;
	public static void InvokeMTTInviteToTable(MTTInviteToTableEventArgs _Args) { MTTInviteToTable?.Invoke(_Args); }

	public static event MTTStartSoonEventHandler MTTStartSoon;
	public static void InvokeMTTStartSoon(MTTStartSoonEventArgs _Args) { MTTStartSoon?.Invoke(_Args); }

	/// <summary>
	/// Last entry of the region; each new event added here follows the same pattern of a static
	/// event and an Invoke method raising it with ?..
	/// </summary>
	public static event TournamentWinEventHandler TournamentWin;
	public static void InvokeTournamentWin(TournamentWinEventArgs _Args) { TournamentWin?.Invoke(_Args); }

	#endregion
}
