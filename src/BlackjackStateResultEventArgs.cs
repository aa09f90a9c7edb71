/// <summary>
/// Server event for the blackjack result phase, with the same fields as the deal event: player and
/// dealer desk payoffs and the shoe flag.
/// </summary>
public delegate void BlackjackStateResultEventHandler(BlackjackStateResultEventArgs _Args);

public class BlackjackStateResultEventArgs : ServerEventArgs
{
	public int PlayerDeskPayoff { get; private set; }
	public int DealerDeskPayoff { get; private set; }
	public bool IsShoeExist { get; private set; }

	public BlackjackStateResultEventArgs(int NewPlayerDeskPayoff, int NewDealerDeskPayoff, bool NewIsShoeExist)
	{
		PlayerDeskPayoff = NewPlayerDeskPayoff;
		DealerDeskPayoff = NewDealerDeskPayoff;
		IsShoeExist = NewIsShoeExist;
	}
}
