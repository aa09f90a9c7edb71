/// <summary>
/// Server event opening the blackjack betting phase: the scheme, the desk's lower and upper bet
/// limits, the betting time left, and two flags stored as given.
/// </summary>
public delegate void BlackjackStateBetsEventHandler(BlackjackStateBetsEventArgs _Args);

public class BlackjackStateBetsEventArgs : ServerEventArgs
{
	/// <summary>
	/// Every property here has a private setter, so the values are fixed once the constructor has
	/// run.
	/// </summary>
	public int SchemeID { get; private set; }
	public int LimitMin { get; private set; }
	public int LimitMax { get; private set; }
	public int BettingTimeLeft { get; private set; }
	public bool FirstInclude { get; private set; }
	public bool IsShoeExist { get; private set; }

	public BlackjackStateBetsEventArgs(
		int NewSchemeID, int NewLimitMin, int NewLimitMax, int NewBettingTimeLeft, bool NewFirstInclude, bool NewIsShoeExist)
	{
		SchemeID = NewSchemeID;
		LimitMin = NewLimitMin; // Lower desk bed bound
		LimitMax = NewLimitMax; // Upper desk bed bound
		BettingTimeLeft = NewBettingTimeLeft; // Betting time left 
		FirstInclude = NewFirstInclude;
		IsShoeExist = NewIsShoeExist;
	}
}
