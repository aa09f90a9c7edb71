public delegate void BlackjackPlayerSplitEventHandler(BlackjackPlayerSplitEventArgs _Args);

/// <summary>
/// Result of a split request; the layout matches the double payload, including the error coming
/// last.
/// </summary>
public class BlackjackPlayerSplitEventArgs : ServerEventArgs
{
	public int PlayerID { get; set; } // Player ID
	public int opcError { get; set; } // Result code
	public int SlotIndex { get; set; } // Player card slot
	public int Stack { get; set; } // Stack
	public int ActualBet { get; set; } // Actual bet

	/// <summary>
	/// Player Split event
	/// </summary>
	/// <param name="NewSlotIndex">Player card slot index</param>
	/// <param name="NewStack">Player stack</param>
	/// <param name="NewActualBet">Player actual bet</param>
	/// <param name="NewError">Result code</param>
	public BlackjackPlayerSplitEventArgs(int NewPlayerID, int NewSlotIndex, int NewStack, int NewActualBet, int NewError)
	{
		PlayerID = NewPlayerID;
		SlotIndex = NewSlotIndex;
		Stack = NewStack;
		ActualBet = NewActualBet;
		opcError = NewError;
	}
}
