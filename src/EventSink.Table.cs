/*
 * Declares the events that all game tables share: seats, bets, confirmation, chat, ready checks,
 * gifts, collection updates, table closing, timeouts, sit-and-go roulette results and spins. Game
 * code raises each one by passing an args object to its Invoke method, which runs the subscribed
 * handlers synchronously on the calling thread. When nothing is subscribed, the call does nothing.
 * Like every event in the static EventSink, a subscriber stays reachable until it removes its
 * handler with -=.
 */
using Network;

/// <summary>
/// Events every game table shares: seats, chat, checks, gifts and the table lifetime.
/// </summary>
public static partial class EventSink
{
	#region Table

	/// <summary>
	/// PlayerJoin and PlayerLeave are separate from the join and leave events of blackjack,
	/// baccarat, SBPoker, TCPoker and slots. Invoking one of those game-specific events does not
	/// raise these, so a listener that wants every arrival must subscribe to each.
	/// </summary>
	public static event PlayerJoinEventHanlder PlayerJoin;
	public static void InvokePlayerJoin(PlayerJoinEventArgs _Args) { PlayerJoin?.Invoke(_Args); }

	public static event PlayerLeaveEventHanlder PlayerLeave;
	public static void InvokePlayerLeave(PlayerLeaveEventArgs _Args) { PlayerLeave?.Invoke(_Args); }

	public static event PlayerBetsEventHandler PlayerBets;
	public static void InvokePlayerBets(PlayerBetsEventArgs _Args) { PlayerBets?.Invoke(_Args); }

	public static event PlayerConfirmedEventHandler PlayerConfirmed;
	public static void InvokePlayerConfirmed(PlayerConfirmedEventArgs _Args) { PlayerConfirmed?.Invoke(_Args); }

	public static event ChatMessageEventHandler ChatMessage;
	public static void InvokeChatMessage(ChatMessageEventArgs _Args) { ChatMessage?.Invoke(_Args); }

	public static event CheckReadyEventHandler CheckReady;
	public static void InvokeCheckReady(CheckReadyEventArgs _Args) { CheckReady?.Invoke(_Args); }

	public static event GameGiftReceivedEventHandler GameGiftReceived;
	public static void InvokeGameGiftReceived(GameGiftReceivedEventArgs _Args) { GameGiftReceived?.Invoke(_Args); }

	public static event CollectionUpdatedEventHandler CollectionUpdated;
	public static void InvokeCollectionUpdated(CollectionUpdatedEventArgs _Args) { CollectionUpdated?.Invoke(_Args); }

	public static event TableClosedEventHandler TableClosed;
	public static void InvokeTableClosed(TableClosedEventArgs _Args) { TableClosed?.Invoke(_Args); }

	/// <summary>
	/// The raising method is spelled InvokeTimeout, while the event it raises is TimeOut.
	/// </summary>
	public static event TimeOutEventHandler TimeOut;
	public static void InvokeTimeout(TimeOutEventArgs _Args) { TimeOut?.Invoke(_Args); }

	public static event RouletteSitngoResultEventHandler RouletteSitngoResult;
	public static void InvokeRouletteSitngoResult(RouletteSitngoResultEventArgs _Args) { RouletteSitngoResult?.Invoke(_Args); }

	public static event GameActionSpinEventHandler GameActionSpin;
	public static void InvokeGameActionSpin(GameActionSpinEventArgs _Args) { GameActionSpin?.Invoke(_Args); }

	#endregion
}
