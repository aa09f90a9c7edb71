/// <summary>
/// Server event for a blackjack insurance action: result code, the player's stack, main bet,
/// insurance bet and seat index, all stored as the constructor receives them.
/// </summary>
public delegate void BlackjackPlayerInsureEventHandler(BlackjackPlayerInsureEventArgs _Args);

public class BlackjackPlayerInsureEventArgs : ServerEventArgs
{
	public int PlayerID { get; set; } // Player ID
	public int opcError { get; set; } // Result code
	public int dwStack { get; set; } // Stack
	/// <summary>
	/// Filled from NewActualBet.
	/// </summary>
	public int lBet { get; set; } // Actual bet
	public int Insurance { get; set; } // Insurance bet
	public int dwInsuranceSeatIndex { get; set; } // Player seat index

	public BlackjackPlayerInsureEventArgs(
		int NewPlayerID, int NewError, int NewStack, int NewActualBet, int NewInsurance, int NewSeatIndex)
	{
		PlayerID = NewPlayerID;
		opcError = NewError;
		dwStack = NewStack;
		lBet = NewActualBet;
		Insurance = NewInsurance;
		dwInsuranceSeatIndex = NewSeatIndex;
	}
}
