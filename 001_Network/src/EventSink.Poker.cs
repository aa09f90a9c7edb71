/// <summary>
/// Poker, three-card poker and SB poker table events.
/// </summary>
public static partial class EventSink
{
	#region Poker

	public static event AnteEventHandler Ante;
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

	public static event BetEventHandler Bet;
	public static void InvokeBet(BetEventArgs _Args) { Bet?.Invoke(_Args); }

	public static event RaiseEventHandler Raise;
	public static void InvokeRaise(RaiseEventArgs _Args) { Raise?.Invoke(_Args); }

	public static event PlayerStakePrivateEventHandler PlayerStakePrivate;
	public static void InvokePlayerStakePrivate(PlayerStakeEventArgsPrivate _Args) { PlayerStakePrivate?.Invoke(_Args); }

	public static event CardsReadyPrivateEventHandler CardsReadyPrivate;
	public static void InvokeCardsReadyPrivate(CardsReadyEventArgsPrivate _Args) { CardsReadyPrivate?.Invoke(_Args); }

	public static event PokerPlayerPhaseChangedEventHandler PlayerPhaseChanged;
	public static void InvokePlayerPhaseChanged(PlayerPhaseChangedEventArgs _Args) { PlayerPhaseChanged?.Invoke(_Args); }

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

	public static event TCPokerRoundDecisionEventHandler TCPokerRoundDecision;
	public static void InvokeTCPokerRoundDecision(TCPokerRoundDecisionEventArgs _Args) { TCPokerRoundDecision?.Invoke(_Args); }

	public static event TCPokerPlayerDecisionEventHandler TCPokerPlayerDecision;
	public static void InvokeTCPokerPlayerDecision(TCPokerPlayerDecisionEventArgs _Args) { TCPokerPlayerDecision?.Invoke(_Args); }

	#endregion
}
