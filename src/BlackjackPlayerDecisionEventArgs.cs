/// <summary>
/// Server event with a blackjack hand's outcome for a player: the hand state and a payoff value,
/// passed in as NewWinRate.
/// </summary>
public delegate void BlackjackPlayerDecisionEventHandler(BlackjackPlayerDecisionEventArgs _Args);

public class BlackjackPlayerDecisionEventArgs : ServerEventArgs
{
	public int PlayerID { get; set; } // Player ID
	public BlackjackHandState dwState { get; set; } // Player card slot state
	public int dwPayoff { get; set; } // Win rate

	public BlackjackPlayerDecisionEventArgs(int NewPlayerID, BlackjackHandState NewState, int NewWinRate)
	{
		PlayerID = NewPlayerID;
		dwState = NewState;
		dwPayoff = NewWinRate;
	}
}
