/// <summary>
/// Server event naming the player who left the blackjack table.
/// </summary>
public delegate void BlackjackPlayerLeaveEventHandler(BlackjackPlayerLeaveEventArgs _Args);

public class BlackjackPlayerLeaveEventArgs : ServerEventArgs
{
	public int PlayerID { get; set; } // Player ID

	public BlackjackPlayerLeaveEventArgs(int NewPlayerID)
	{
		PlayerID = NewPlayerID;
	}
}
