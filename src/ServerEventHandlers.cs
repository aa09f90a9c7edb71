/*
 * Declares one delegate type per server or table event, each fixing the signature a subscriber
 * must match; most take a single payload whose class is named after the event. The delegates hold
 * no state and impose no call order; they only decide which payload class a handler receives. Even
 * where two delegates have the same parameter list, C# treats them as distinct types, so one
 * method can be bound to either, but an instance of one cannot be stored in a variable of the
 * other.
 */
using Network;
public delegate void BoughtChipsEventHandler(BoughtChipsEventArgs _Args);
public delegate void BoughtGoldEventHandler(BoughtGoldEventArgs _Args);
public delegate void BoughtLotteryTicketsEventHandler(BoughtLotteryTicketsEventArgs _Args);
public delegate void BoughtVipEventHandler(BoughtVipEventArgs _Args);
public delegate void BroadcastEventHandler(BroadcastEventArgs _Args);
public delegate void CallEventHandler(CallEventArgs _Args);
public delegate void CampRewardEventHandler(CampRewardEventArgs _Args);
/// <summary>
/// Private events get their own handler types paired with a payload whose name ends in Private, as
/// BigBlindPrivateEventHandler does for the big blind. A method written for the public payload
/// matches this signature only if that public class is a base of the private one, as
/// BigBlindEventArgs is for BigBlindEventArgsPrivate.
/// </summary>
public delegate void CardTransferPrivateEventHandler(CardTransferEventArgsPrivate _Args);
public delegate void CardTransferRequestEventHandler(CardTransferRequestEventArgs _Args);
public delegate void CardTransferResponseEventHandler(CardTransferResponseEventArgs _Args);
public delegate void CardsReadyEventHandler(CardsReadyEventArgs _Args);
public delegate void CardsReadyPrivateEventHandler(CardsReadyEventArgsPrivate _Args);
public delegate void ChangeCardEventHandler(ChangeCardEventArgs _Args);
public delegate void ChatMessageEventHandler(ChatMessageEventArgs _Args);
public delegate void CheckEventHandler(CheckEventArgs _Args);
public delegate void CheckReadyEventHandler(CheckReadyEventArgs _Args);
public delegate void ChipsGiftedEventHandler(ChipsGiftedEventArgs _Args);
public delegate void CollectPotEventHandler(CollectPotEventArgs _Args);
public delegate void CompleteSpinEventHandler(CompleteSpinEventArgs _Args);
/// <summary>
/// Failure and state changes carry a payload, unlike the success handler declared after them, which
/// takes none.
/// </summary>
public delegate void ConnectionFailedEventHandler(ConnectionFailedEventArgs _Args);
public delegate void ConnectionStateEventHandler(ConnectionStateEventArgs _Args);
/// <summary>
/// The connection success and cross-login handlers take no arguments, so subscribers get no payload
/// to read.
/// </summary>
public delegate void ConnectionSuccessEventHandler();
public delegate void CrossloginEventHandler();
public delegate void EarnedChipsEventHandler(EarnedChipsEventArgs _Args);
public delegate void EverydayLotteryEventHandler(EverydayLotteryEventArgs _Args);
public delegate void ExperienceUpdatedEventHandler(ExperienceUpdatedEventArgs _Args);
/// <summary>
/// Only a private flip-card handler is declared here, so subscribers receive the private payload
/// type.
/// </summary>
public delegate void FlipCardPrivateEventHandler(FlipCardEventArgsPrivate _Args);
public delegate void FoldEventHandler(FoldEventArgs _Args);
public delegate void FriendOnlineEventHandler(FriendOnlineEventArgs _Args);
public delegate void FriendStatusChangedEventHandler(FriendStatusChangedEventArgs _Args);
public delegate void FriendshipRequestEventHandler(FriendshipRequestEventArgs _Args);
public delegate void GameActionSpinEventHandler(GameActionSpinEventArgs _Args);
public delegate void GameEndedEventHandler(GameEndedEventArgs _Args);
public delegate void GameGiftReceivedEventHandler(GameGiftReceivedEventArgs _Args);
public delegate void GameInviteEventHandler(GameInviteEventArgs _Args);
public delegate void GameSuspendedEventHandler(GameSuspendedEventArgs _Args);
public delegate void GiftOfferEventHandler(GiftOfferEventArgs _Args);
public delegate void GiftReceivedEventHandler(GiftReceivedEventArgs _Args);
public delegate void InviteBonusEventHandler(InviteBonusEventArgs _Args);
public delegate void LevelEarnedEventHandler(LevelEarnedEventArgs _Args);
public delegate void LossbonusEventHandler(LossbonusEventArgs _Args);
/// <summary>
/// Each multi-table tournament notification has its own handler and payload type, so a subscriber
/// chooses exactly which of these notifications it handles.
/// </summary>
public delegate void MTTInviteEventHandler(MTTInviteEventArgs _Args);
public delegate void MTTInviteToTableEventHandler(MTTInviteToTableEventArgs _Args);
public delegate void MTTStartSoonEventHandler(MTTStartSoonEventArgs _Args);
public delegate void MTTWaitForSecondTableEventHandler(MTTWaitForSecondTableEventArgs _Args);
/// <summary>
/// This handler takes the private variant of the wait-for-start payload, not a public one.
/// </summary>
public delegate void MTTWaitForStartEventHandler(MTTWaitForStartEventArgsPrivate _Args);
public delegate void MTTWaitForTransferEventHandler(MTTWaitForTransferEventArgs _Args);
public delegate void MarathonBonusDayCompletedHandler(MarathonBonusDayCompletedEventArgs _Args);
public delegate void MarathonCampUpdatedEventHandler(MarathonCampUpdatedEventArgs _Args);
/// <summary>
/// The enqueue and receive handlers share one payload type and differ only in when they are raised.
/// </summary>
public delegate void MessageEnqueueEventHandler(MessageReceiveEventArgs _Args);
/// <summary>
/// Its parameter list matches the enqueue handler's, but the two are still separate delegate types
/// and cannot be assigned to each other.
/// </summary>
public delegate void MessageReceiveEventHandler(MessageReceiveEventArgs _Args);
/// <summary>
/// It takes no arguments, so subscribers get no payload to read.
/// </summary>
public delegate void MultiviewAnimatedEventHandler();
/// <summary>
/// The multiview toggle passes only the new enabled flag.
/// </summary>
public delegate void MultiviewChangedEventHandler(bool _Enabled);
public delegate void NewHandEventHandler(NewHandEventArgs _Args);
public delegate void NewTableCategoryAvailableEventHandler(NewTableCategoryAvailableEventArgs _Args);
public delegate void OfferCompleteEventHandler(OfferCompleteEventArgs _Args);
public delegate void PlayerBetsEventHandler(PlayerBetsEventArgs _Args);
/// <summary>
/// Despite the handler's name, its payload is CardsCombinationEventArgs, so subscribers read that
/// type's members.
/// </summary>
public delegate void PlayerCardsEventHandler(CardsCombinationEventArgs _Args);
public delegate void PlayerConfirmedEventHandler(PlayerConfirmedEventArgs _Args);
public delegate void PlayerEnterGameEventHandler(PlayerEnterGameEventArgs _Args);
public delegate void PlayerHelpEventHandler(PlayerHelpEventArgs _Args);
public delegate void PlayerJoinEventHanlder(PlayerJoinEventArgs _Args);
public delegate void PlayerLeaveEventHanlder(PlayerLeaveEventArgs _Args);
public delegate void PlayerLeaveGameEventHandler(PlayerLeaveGameEventArgs _Args);
public delegate void PlayerReturnedEventHandler(PlayerReturnedEventArgs _Args);
public delegate void PlayerSitOutHandler(PlayerSitOutEventArgs _Args);
public delegate void PlayerStakeEventHandler(PlayerStakeEventArgs _Args);
/// <summary>
/// Stake, like the card events, has a public and a private handler with different payload types.
/// </summary>
public delegate void PlayerStakePrivateEventHandler(PlayerStakeEventArgsPrivate _Args);
/// <summary>
/// The payload is PlayerPhaseChangedEventArgs, whose name does not carry the Poker prefix used by
/// the handler.
/// </summary>
public delegate void PokerPlayerPhaseChangedEventHandler(PlayerPhaseChangedEventArgs _Args);
public delegate void PokerStageEventHandler(PokerStageEventArgs _Args);
