/// <summary>
/// Server event for an idle blackjack table: its lower and upper bet limits and an analyzer address
/// value, fixed at construction.
/// </summary>
public delegate void BlackjackStateIdleEventHandler(BlackjackStateIdleEventArgs _Args);

public class BlackjackStateIdleEventArgs : ServerEventArgs
{
	public int LimitMin { get; private set; }
	public int LimitMax { get; private set; }
	public int AnalyzerAddr { get; private set; }

	public BlackjackStateIdleEventArgs(int NewLimitMin, int NewLimitMax, int NewAnalyzerAddr)
	{
		LimitMin = NewLimitMin; // Nizhniaya granitsa
		LimitMax = NewLimitMax;
		AnalyzerAddr = NewAnalyzerAddr;
	}
}
