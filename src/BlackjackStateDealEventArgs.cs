/// <summary>
/// Server event for the blackjack deal phase: player and dealer desk payoff values and the shoe
/// flag, fixed at construction by private setters.
/// </summary>
public delegate void BlackjackStateDealEventHandler(BlackjackStateDealEventArgs _Args);

public class BlackjackStateDealEventArgs : ServerEventArgs
{
	public int PlayerDeskPayoff { get; private set; }
	public int DealerDeskPayoff { get; private set; }
	public bool IsShoeExist { get; private set; }

	public BlackjackStateDealEventArgs(int NewPlayerDeskPayoff, int NewDealerDeskPayoff, bool NewIsShoeExist)
	{
		PlayerDeskPayoff = NewPlayerDeskPayoff;
		DealerDeskPayoff = NewDealerDeskPayoff;
		IsShoeExist = NewIsShoeExist;
	}
}
