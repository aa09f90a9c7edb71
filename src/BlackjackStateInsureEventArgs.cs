/// <summary>
/// Server event for the blackjack insurance phase: the time left to insure and whether a shoe
/// exists.
/// </summary>
public delegate void BlackjackStateInsureEventHandler(BlackjackStateInsureEventArgs _Args);

public class BlackjackStateInsureEventArgs : ServerEventArgs
{
	public int InsuranceTimeLeft { get; private set; }
	public bool IsShoeExist { get; private set; }

	public BlackjackStateInsureEventArgs(int NewInsuranceTimeLeft, bool NewIsShoeExist)
	{
		InsuranceTimeLeft = NewInsuranceTimeLeft;
		IsShoeExist = NewIsShoeExist;
	}
}
