/// <summary>
/// Poker, three-card poker and SB poker table events.
/// </summary>
public static partial class EventSink
{
	#region Poker

	/// <summary>
	/// Ante, SmallBlind and BigBlind each come as a pair: a plain event taking ...EventArgs and a
	/// Private event taking ...EventArgsPrivate. They are separate delegates, so InvokeAnte reaches
	/// only Ante subscribers and InvokeAntePrivate only AntePrivate subscribers. Code that needs
	/// both must subscribe to both, and the publisher must raise whichever one it intends.
	/// </summary>
	public static event AnteEventHandler Ante;
	/// <summary>
	/// Because these events are static, each subscribed delegate keeps its target object reachable
	/// for as long as the program runs. It is released only when the handler is removed with -=.
	/// </summary>
	public static void InvokeAnte(AnteEventArgs _Args) { Ante?.Invoke(_Args); }

	public static event AntePrivateEventHandler AntePrivate;
	public static void InvokeAntePrivate(AnteEventArgsPrivate _Args) { AntePrivate?.Invoke(_Args); }

	public static event SmallBlindEventHandler SmallBlind;
	public static void InvokeSmallBlind(SmallBlindEventArgs _Args) { SmallBlind?.Invoke(_Args); }

	public static event SmallBlindPrivateEventHandler SmallBlindPrivate;
	public static void InvokeSmallBlindPrivate(SmallBlindEventArgsPrivate _Args) { SmallBlindPrivate?.Invoke(_Args); }

	public static event BigBlindEventHandler BigBlind;
	public static void InvokeBigBlind(BigBlindEventArgs _Args) { BigBlind?.Invoke(_Args); }

	public static event BigBlindPrivateEventHandler BigBlindPrivate;
	public static void InvokeBigBlindPrivate(BigBlindEventArgsPrivate _Args) { BigBlindPrivate?.Invoke(_Args); }

	/// <summary>
	/// Bet and Raise, together with Call, Check and Fold further down, are five distinct events. A
	/// handler that counts every betting move has to subscribe to all five.
	/// </summary>
	public static event BetEventHandler Bet;
	public static void InvokeBet(BetEventArgs _Args) { Bet?.Invoke(_Args); }

	public static event RaiseEventHandler Raise;
	public static void InvokeRaise(RaiseEventArgs _Args) { Raise?.Invoke(_Args); }

	/// <summary>
	/// PlayerStakePrivate and CardsReadyPrivate pair with PlayerStake and CardsReady further down.
	/// Each takes a different args type, and neither member of a pair raises the other.
	/// </summary>
	public static event PlayerStakePrivateEventHandler PlayerStakePrivate;
	public static void InvokePlayerStakePrivate(PlayerStakeEventArgsPrivate _Args) { PlayerStakePrivate?.Invoke(_Args); }

	public static event CardsReadyPrivateEventHandler CardsReadyPrivate;
	public static void InvokeCardsReadyPrivate(CardsReadyEventArgsPrivate _Args) { CardsReadyPrivate?.Invoke(_Args); }

	/// <summary>
	/// The event is named PlayerPhaseChanged, but its delegate type is
	/// PokerPlayerPhaseChangedEventHandler. A subscriber attaches by the event name with a method
	/// matching that delegate.
	/// </summary>
	public static event PokerPlayerPhaseChangedEventHandler PlayerPhaseChanged;
	public static void InvokePlayerPhaseChanged(PlayerPhaseChangedEventArgs _Args) { PlayerPhaseChanged?.Invoke(_Args); }

	/// <summary>
	/// SBPoker and TCPoker each have their own create-bet, bets-confirmed, round and decision
	/// events. None of them forwards to the general poker events such as Bet or Fold.
	/// </summary>
	public static event SBPokerCreateBetEventHandler SBPokerCreateBet;
	public static void InvokeSBPokerCreateBet(SBPokerCreateBetEventArgs _Args) { SBPokerCreateBet?.Invoke(_Args); }

	public static event SBPokerBetsConfirmedEventHandler SBPokerBetsConfirmed;
	public static void InvokeSBPokerBetsConfirmed(SBPokerBetsConfirmedEventArgs _Args) { SBPokerBetsConfirmed?.Invoke(_Args); }

	public static event SBPokerRoundBetsEventHandler SBPokerRoundBets;
	public static void InvokeSBPokerRoundBets(SBPokerRoundBetsEventArgs _Args) { SBPokerRoundBets?.Invoke(_Args); }

	public static event SBPokerRoundDecisionEventHandler SBPokerRoundDecision;
	public static void InvokeSBPokerRoundDecision(SBPokerRoundDecisionEventArgs _Args) { SBPokerRoundDecision?.Invoke(_Args); }

	public static event SBPokerPlayerDecisionEventHandler SBPokerPlayerDecision;
	public static void InvokeSBPokerPlayerDecision(SBPokerPlayerDecisionEventArgs _Args) { SBPokerPlayerDecision?.Invoke(_Args); }

	/// <summary>
	/// TCPokerRoundDecision and TCPokerPlayerDecision are separate events. A round decision does
	/// not raise a player decision here, and the same holds for the SBPoker pair above.
	/// </summary>
	public static event TCPokerRoundDecisionEventHandler TCPokerRoundDecision;
	public static void InvokeTCPokerRoundDecision(TCPokerRoundDecisionEventArgs _Args) { TCPokerRoundDecision?.Invoke(_Args); }

	public static event TCPokerPlayerDecisionEventHandler TCPokerPlayerDecision;
	public static void InvokeTCPokerPlayerDecision(TCPokerPlayerDecisionEventArgs _Args) { TCPokerPlayerDecision?.Invoke(_Args); }


	public static event CallEventHandler Call;
	public static void InvokeCall(CallEventArgs _Args) { Call?.Invoke(_Args); }

	public static event CheckEventHandler Check;
	public static void InvokeCheck(CheckEventArgs _Args) { Check?.Invoke(_Args); }

	public static event FoldEventHandler Fold;
	public static void InvokeFold(FoldEventArgs _Args) { Fold?.Invoke(_Args); }

	/// <summary>
	/// GameStarted, GameEnded, NewHand, CardsReady and PokerStage are independent events. This
	/// class does not enforce any order among them.
	/// </summary>
	public static event GameStartedEventHandler GameStarted;
	public static void InvokeGameStarted(GameStartedEventArgs _Args) { GameStarted?.Invoke(_Args); }

	public static event GameEndedEventHandler GameEnded;
	public static void InvokeGameEnded(GameEndedEventArgs _Args) { GameEnded?.Invoke(_Args); }

	public static event NewHandEventHandler NewHand;
	public static void InvokeNewHand(NewHandEventArgs _Args) { NewHand?.Invoke(_Args); }

	public static event CardsReadyEventHandler CardsReady;
	public static void InvokeCardsReady(CardsReadyEventArgs _Args) { CardsReady?.Invoke(_Args); }

	public static event PokerStageEventHandler PokerStage;
	public static void InvokePokerStage(PokerStageEventArgs _Args) { PokerStage?.Invoke(_Args); }

	/// <summary>
	/// PlayerSitOut and PlayerReturned are separate events. A subscriber tracking who is sitting
	/// out must handle both to clear the state it sets.
	/// </summary>
	public static event PlayerSitOutHandler PlayerSitOut;
	public static void InvokePlayerSitOut(PlayerSitOutEventArgs _Args) { PlayerSitOut?.Invoke(_Args); }

	public static event PlayerReturnedEventHandler PlayerReturned;
	public static void InvokePlayerReturned(PlayerReturnedEventArgs _Args) { PlayerReturned?.Invoke(_Args); }

	public static event PlayerStakeEventHandler PlayerStake;
	public static void InvokePlayerStake(PlayerStakeEventArgs _Args) { PlayerStake?.Invoke(_Args); }

	public static event PlayerEnterGameEventHandler PlayerEnterGame;
	public static void InvokePlayerEnterGame(PlayerEnterGameEventArgs _Args) { PlayerEnterGame?.Invoke(_Args); }

	public static event PlayerLeaveGameEventHandler PlayerLeaveGame;
	public static void InvokePlayerLeaveGame(PlayerLeaveGameEventArgs _Args) { PlayerLeaveGame?.Invoke(_Args); }

	public static event GameSuspendedEventHandler GameSuspended;
	public static void InvokeGameSuspended(GameSuspendedEventArgs _Args) { GameSuspended?.Invoke(_Args); }

	public static event AmountChangedEventHandler AmountChanged;
	public static void InvokeAmountChanged(AmountChangedEventArgs _Args) { AmountChanged?.Invoke(_Args); }

	public static event CollectPotEventHandler CollectPot;
	public static void InvokeCollectPot(CollectPotEventArgs _Args) { CollectPot?.Invoke(_Args); }

	public static event ChangeCardEventHandler ChangeCard;
	public static void InvokeChangeCard(ChangeCardEventArgs _Args) { ChangeCard?.Invoke(_Args); }

	/// <summary>
	/// CardTransferRequest, CardTransferResponse and CardTransferPrivate are three independent
	/// events. Invoking a request raises no response, so matching requests to responses is left to
	/// the callers and subscribers.
	/// </summary>
	public static event CardTransferRequestEventHandler CardTransferRequest;
	public static void InvokeCardTransferRequest(CardTransferRequestEventArgs _Args) { CardTransferRequest?.Invoke(_Args); }

	public static event CardTransferResponseEventHandler CardTransferResponse;
	public static void InvokeCardTransferResponse(CardTransferResponseEventArgs _Args) { CardTransferResponse?.Invoke(_Args); }

	public static event CardTransferPrivateEventHandler CardTransferPrivate;
	public static void InvokeCardTransferPrivate(CardTransferEventArgsPrivate _Args) { CardTransferPrivate?.Invoke(_Args); }

	public static event FlipCardPrivateEventHandler FlipCardPrivate;
	public static void InvokeFlipCardPrivate(FlipCardEventArgsPrivate _Args) { FlipCardPrivate?.Invoke(_Args); }

	/// <summary>
	/// InvokePlayerCards takes CardsCombinationEventArgs rather than an args type named after the
	/// event. The PlayerCardsEventHandler delegate decides what handlers receive.
	/// </summary>
	public static event PlayerCardsEventHandler PlayerCards;
	public static void InvokePlayerCards(CardsCombinationEventArgs _Args) { PlayerCards?.Invoke(_Args); }

	public static event BoostPotEventHandler BoostPot;
	public static void InvokeBoostPot(BoostPotEventArgs _Args) { BoostPot?.Invoke(_Args); }

	/// <summary>
	/// InvokeMTTWaitForStart takes MTTWaitForStartEventArgsPrivate. MTTWaitForTransfer and
	/// MTTWaitForSecondTable take args types without the Private suffix.
	/// </summary>
	public static event MTTWaitForStartEventHandler MTTWaitForStart;
	public static void InvokeMTTWaitForStart(MTTWaitForStartEventArgsPrivate _Args) { MTTWaitForStart?.Invoke(_Args); }

	public static event MTTWaitForTransferEventHandler MTTWaitForTransfer;
	public static void InvokeMTTWaitForTransfer(MTTWaitForTransferEventArgs _Args) { MTTWaitForTransfer?.Invoke(_Args); }

	public static event MTTWaitForSecondTableEventHandler MTTWaitForSecondTable;
	public static void InvokeMTTWaitForSecondTable(MTTWaitForSecondTableEventArgs _Args) { MTTWaitForSecondTable?.Invoke(_Args); }

	/// <summary>
	/// The SBPoker and TCPoker join, leave, idle and result events are separate from the table-wide
	/// PlayerJoin and PlayerLeave events. Invoking one does not raise the other.
	/// </summary>
	public static event SBPokerPlayerJoinEventHandler SBPokerPlayerJoin;
	public static void InvokeSBPokerPlayerJoin(SBPokerPlayerJoinEventArgs _Args) { SBPokerPlayerJoin?.Invoke(_Args); }

	public static event SBPokerPlayerLeaveEventHandler SBPokerPlayerLeave;
	public static void InvokeSBPokerPlayerLeave(SBPokerPlayerLeaveEventArgs _Args) { SBPokerPlayerLeave?.Invoke(_Args); }

	public static event SBPokerRoundIdleEventHandler SBPokerRoundIdle;
	public static void InvokeSBPokerRoundIdle(SBPokerRoundIdleEventArgs _Args) { SBPokerRoundIdle?.Invoke(_Args); }

	public static event SBPokerRoundResultEventHandler SBPokerRoundResult;
	public static void InvokeSBPokerRoundResult(SBPokerRoundResultEventArgs _Args) { SBPokerRoundResult?.Invoke(_Args); }

	public static event TCPokerPlayerJoinEventHandler TCPokerPlayerJoin;
	public static void InvokeTCPokerPlayerJoin(TCPokerPlayerJoinEventArgs _Args) { TCPokerPlayerJoin?.Invoke(_Args); }

	public static event TCPokerPlayerLeaveEventHandler TCPokerPlayerLeave;
	public static void InvokeTCPokerPlayerLeave(TCPokerPlayerLeaveEventArgs _Args) { TCPokerPlayerLeave?.Invoke(_Args); }

	public static event TCPokerCreateBetEventHandler TCPokerCreateBet;
	public static void InvokeTCPokerCreateBet(TCPokerCreateBetEventArgs _Args) { TCPokerCreateBet?.Invoke(_Args); }

	public static event TCPokerBetsConfirmedEventHandler TCPokerBetsConfirmed;
	public static void InvokeTCPokerBetsConfirmed(TCPokerBetsConfirmedEventArgs _Args) { TCPokerBetsConfirmed?.Invoke(_Args); }

	public static event TCPokerRoundIdleEventHandler TCPokerRoundIdle;
	public static void InvokeTCPokerRoundIdle(TCPokerRoundIdleEventArgs _Args) { TCPokerRoundIdle?.Invoke(_Args); }

	public static event TCPokerRoundBetsEventHandler TCPokerRoundBets;
	public static void InvokeTCPokerRoundBets(TCPokerRoundBetsEventArgs _Args) { TCPokerRoundBets?.Invoke(_Args); }

	public static event TCPokerRoundResultEventHandler TCPokerRoundResult;
	public static void InvokeTCPokerRoundResult(TCPokerRoundResultEventArgs _Args) { TCPokerRoundResult?.Invoke(_Args); }

	#endregion
}
