public delegate void BlackjackPlayerStandEventHandler(BlackjackPlayerStandEventArgs _Args);

/// <summary>
/// Result of a stand, with the slot outcome and the countdown for the next action.
/// </summary>
public class BlackjackPlayerStandEventArgs : ServerEventArgs
{
	public int PlayerID { get; set; } // Player ID
	public int opcError { get; set; } // Result code
	public int SlotIndex { get; set; } // Player card slot
	public BlackjackHandState dwState { get; set; } // Card slot state
	public int dwPayoff { get; set; } // Personal win rate
	public int dwPlayerActionTimeLeft { get; set; } // Time left for the player action
	public int Stack { get; set; } // Player stack
	public int ActualBet { get; set; } // Actual bet
	
	/// <summary>
	/// Eight positional ints and an enum; argument order must follow the declaration exactly.
	/// </summary>
	public BlackjackPlayerStandEventArgs(
		int NewPlayerID, int NewError, int NewSlotIndex, BlackjackHandState NewState, int NewPayoff, int NewTimeLeft,
		int NewStack, int NewActualBet)
	{
		PlayerID = NewPlayerID;
		opcError = NewError;
		SlotIndex = NewSlotIndex;
		dwState = NewState;
		dwPayoff = NewPayoff;
		dwPlayerActionTimeLeft = NewTimeLeft;
		Stack = NewStack;
		ActualBet = NewActualBet;
	}
}
