/// <summary>
/// Server event for the blackjack check phase, carrying only whether a shoe exists.
/// </summary>
public delegate void BlackjackStateCheckEventHandler(BlackjackStateCheckEventArgs _Args);

public class BlackjackStateCheckEventArgs : ServerEventArgs
{
	public bool IsShoeExist { get; private set; }

	public BlackjackStateCheckEventArgs(bool NewIsShoeExist)
	{
		IsShoeExist = NewIsShoeExist;
	}
}
