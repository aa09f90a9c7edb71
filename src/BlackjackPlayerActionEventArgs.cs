/// <summary>
/// Server event telling which blackjack actions a player may take now, as a flag set, with two
/// remaining-time values stored as given.
/// </summary>
public delegate void BlackjackPlayerActionEventHandler(BlackjackPlayerActionEventArgs _Args);

public class BlackjackPlayerActionEventArgs : ServerEventArgs
{
	public BlackjackPlayerAction PlayerActions { get; set; }
	public int TimeLeft { get; set; }
	public int TimeLeftNM { get; set; }

	public BlackjackPlayerActionEventArgs(BlackjackPlayerAction NewPlayerActions, int NewtimeLeft, int NewtimeLeftNM)
	{
		PlayerActions = NewPlayerActions;
		TimeLeft = NewtimeLeft;
		TimeLeftNM = NewtimeLeftNM;
	}
}
