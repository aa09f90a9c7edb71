/// <summary>
/// Server event for a player taking a place at a blackjack table, giving the player ID, the seat
/// index and the chair index.
/// </summary>
public delegate void BlackjackPlayerJoinEventHandler(BlackjackPlayerJoinEventArgs _Args);

public class BlackjackPlayerJoinEventArgs : ServerEventArgs
{
	public int PlayerID { get; set; } // Player ID
	public int SeatIndex { get; set; } // Player seat index
	public int ChairIndex { get; set; } // Player chair index

	public BlackjackPlayerJoinEventArgs(int NewPlayerID, int NewSeatIndex, int NewChairIndex)
	{
		PlayerID = NewPlayerID;
		SeatIndex = NewSeatIndex;
		ChairIndex = NewChairIndex;
	}
}
