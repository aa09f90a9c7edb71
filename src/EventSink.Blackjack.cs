/// <summary>
/// Blackjack and baccarat table events.
/// </summary>
public static partial class EventSink
{
	#region Blackjack

	/// <summary>
	/// Game code raises each event below through its Invoke method, because a C# event can be
	/// invoked only from inside its declaring class. The ?. operator turns an Invoke call with no
	/// subscribers into a no-op, so the publisher needs no null check.
	/// </summary>
	public static event BlackjackPlayerJoinEventHandler BlackjackPlayerJoin;
	/// <summary>
	/// The null-conditional call reads the delegate only once. A handler removed on another thread
	/// between the check and the call therefore cannot cause a NullReferenceException. Handlers run
	/// synchronously in the order they subscribed. If one throws, the handlers after it do not run
	/// and the exception reaches whoever called Invoke.
	/// </summary>
	public static void InvokeBlackjackPlayerJoin(BlackjackPlayerJoinEventArgs _Args) { BlackjackPlayerJoin?.Invoke(_Args); }

	/// <summary>
	/// Join and leave are separate events. A listener that keeps a list of seated players has to
	/// handle both.
	/// </summary>
	public static event BlackjackPlayerLeaveEventHandler BlackjackPlayerLeave;
	public static void InvokeBlackjackPlayerLeave(BlackjackPlayerLeaveEventArgs _Args) { BlackjackPlayerLeave?.Invoke(_Args); }

	public static event BlackjackPlayerBetEventHandler BlackjackPlayerBet;
	public static void InvokeBlackjackPlayerBet(BlackjackPlayerBetEventArgs _Args) { BlackjackPlayerBet?.Invoke(_Args); }

	/// <summary>
	/// Action, Decision, Hit, Stand, Double, Split and Insure each have their own handler and args
	/// types. Invoking Hit raises only BlackjackPlayerHit, not BlackjackPlayerAction, so a handler
	/// that wants every move must subscribe to each of them.
	/// </summary>
	public static event BlackjackPlayerActionEventHandler BlackjackPlayerAction;
	public static void InvokeBlackjackPlayerAction(BlackjackPlayerActionEventArgs _Args) { BlackjackPlayerAction?.Invoke(_Args); }

	public static event BlackjackPlayerDecisionEventHandler BlackjackPlayerDecision;
	public static void InvokeBlackjackPlayerDecision(BlackjackPlayerDecisionEventArgs _Args) { BlackjackPlayerDecision?.Invoke(_Args); }

	public static event BlackjackPlayerHitEventHandler BlackjackPlayerHit;
	public static void InvokeBlackjackPlayerHit(BlackjackPlayerHitEventArgs _Args) { BlackjackPlayerHit?.Invoke(_Args); }

	public static event BlackjackPlayerStandEventHandler BlackjackPlayerStand;
	public static void InvokeBlackjackPlayerStand(BlackjackPlayerStandEventArgs _Args) { BlackjackPlayerStand?.Invoke(_Args); }

	public static event BlackjackPlayerDoubleEventHandler BlackjackPlayerDouble;
	public static void InvokeBlackjackPlayerDouble(BlackjackPlayerDoubleEventArgs _Args) { BlackjackPlayerDouble?.Invoke(_Args); }

	public static event BlackjackPlayerSplitEventHandler BlackjackPlayerSplit;
	public static void InvokeBlackjackPlayerSplit(BlackjackPlayerSplitEventArgs _Args) { BlackjackPlayerSplit?.Invoke(_Args); }

	public static event BlackjackPlayerInsureEventHandler BlackjackPlayerInsure;
	public static void InvokeBlackjackPlayerInsure(BlackjackPlayerInsureEventArgs _Args) { BlackjackPlayerInsure?.Invoke(_Args); }

	/// <summary>
	/// The state events Idle, Bets, Deal, Insure, Check and Result are independent of one another.
	/// Nothing here enforces their order, so any order a subscriber relies on comes only from the
	/// code that calls these Invoke methods.
	/// </summary>
	public static event BlackjackStateIdleEventHandler BlackjackStateIdle;
	public static void InvokeBlackjackStateIdle(BlackjackStateIdleEventArgs _Args) { BlackjackStateIdle?.Invoke(_Args); }

	public static event BlackjackStateBetsEventHandler BlackjackStateBets;
	public static void InvokeBlackjackStateBets(BlackjackStateBetsEventArgs _Args) { BlackjackStateBets?.Invoke(_Args); }

	public static event BlackjackStateDealEventHandler BlackjackStateDeal;
	public static void InvokeBlackjackStateDeal(BlackjackStateDealEventArgs _Args) { BlackjackStateDeal?.Invoke(_Args); }

	public static event BlackjackStateInsureEventHandler BlackjackStateInsure;
	public static void InvokeBlackjackStateInsure(BlackjackStateInsureEventArgs _Args) { BlackjackStateInsure?.Invoke(_Args); }

	public static event BlackjackStateCheckEventHandler BlackjackStateCheck;
	public static void InvokeBlackjackStateCheck(BlackjackStateCheckEventArgs _Args) { BlackjackStateCheck?.Invoke(_Args); }

	public static event BlackjackStateResultEventHandler BlackjackStateResult;
	public static void InvokeBlackjackStateResult(BlackjackStateResultEventArgs _Args) { BlackjackStateResult?.Invoke(_Args); }

	/// <summary>
	/// The baccarat events sit in the Blackjack region but use their own Baccarat handler and args
	/// types. A blackjack subscriber receives none of them, and the reverse holds too.
	/// </summary>
	public static event BaccaratPlayerCreateBetEventHandler BaccaratPlayerCreateBet;
	public static void InvokeBaccaratPlayerCreateBet(BaccaratPlayerCreateBetEventArgs _Args) { BaccaratPlayerCreateBet?.Invoke(_Args); }

	public static event BaccaratStatUpdatedEventHanlder BaccaratStatUpdated;
	public static void InvokeBaccaratStatUpdated(BaccaratStatUpdatedEventArgs _Args) { BaccaratStatUpdated?.Invoke(_Args); }

	public static event BaccaratPlayerJoinEventHandler BaccaratPlayerJoin;
	public static void InvokeBaccaratPlayerJoin(BaccaratPlayerJoinEventArgs _Args) { BaccaratPlayerJoin?.Invoke(_Args); }

	public static event BaccaratPlayerLeaveEventHandler BaccaratPlayerLeave;
	public static void InvokeBaccaratPlayerLeave(BaccaratPlayerLeaveEventArgs _Args) { BaccaratPlayerLeave?.Invoke(_Args); }

	public static event BaccaratStateBetsEventHandler BaccaratStateBets;
	public static void InvokeBaccaratStateBets(BaccaratStateBetsEventArgs _Args) { BaccaratStateBets?.Invoke(_Args); }

	public static event BaccaratShuffleEventHanlder BaccaratShuffle;
	public static void InvokeBaccaratShuffle(BaccaratShuffleEventArgs _Args) { BaccaratShuffle?.Invoke(_Args); }

	public static event BaccaratDealEventHandler BaccaratDeal;
	public static void InvokeBaccaratDeal(BaccaratDealEventArgs _Args) { BaccaratDeal?.Invoke(_Args); }

	public static event BaccaratDescisionEventHandler BaccaratDecision;
	public static void InvokeBaccaratDecision(BaccaratDecisionEventArgs _Args) { BaccaratDecision?.Invoke(_Args); }

	/// <summary>
	/// BaccaratPlayerFlipCard is distinct from the poker FlipCardPrivate event, and invoking one
	/// does not raise the other.
	/// </summary>
	public static event BaccaratPlayerFlipCardEventHandler BaccaratPlayerFlipCard;
	public static void InvokeBaccaratPlayerFlipCard(BaccaratPlayerFlipCardEventArgs _Args) { BaccaratPlayerFlipCard?.Invoke(_Args); }

	/// <summary>
	/// BaccaratStateResults has its own args type, separate from BlackjackStateResult's, so results
	/// handlers for the two games are not interchangeable.
	/// </summary>
	public static event BaccaratStateResultsEventHandler BaccaratStateResults;
	public static void InvokeBaccaratStateResults(BaccaratStateResultsEventArgs _Args) { BaccaratStateResults?.Invoke(_Args); }

	#endregion
}
