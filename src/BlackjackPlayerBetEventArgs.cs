/// <summary>
/// Server event for a blackjack bet: the player, seat and slot it belongs to, the stack and the bet
/// now placed, each stored as given.
/// </summary>
public delegate void BlackjackPlayerBetEventHandler(BlackjackPlayerBetEventArgs _Args);

public class BlackjackPlayerBetEventArgs : ServerEventArgs
{
	public int PlayerID { get; set; } // Player ID
	public int SeatIndex { get; set; } // Player seat index
	/// <summary>
	/// Filled from the constructor's NewStack argument; the bet itself is in ActualBet.
	/// </summary>
	public int Stack { get; set; } // Actual bet value
	public int ActualBet { get; set; }
	public int SlotIndex { get; set; } // Player slot index

	public BlackjackPlayerBetEventArgs(
		int NewPlayerID, int NewSeatIndex, int NewStack, int NewActualBet, int NewSlotIndex)
	{
		PlayerID = NewPlayerID;
		SeatIndex = NewSeatIndex;
		Stack = NewStack;
		ActualBet = NewActualBet;
		SlotIndex = NewSlotIndex;
	}
}
