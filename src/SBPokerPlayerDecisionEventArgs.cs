using Network;

/// <summary>
/// A SB poker player decided on one of the two hands; the player holds both decisions.
/// </summary>
public class SBPokerPlayerDecisionEventArgs : PVEPokerPlayerEventArgs<SBPokerPlayerInfo>
{
	public SBPokerPlayerDecisionEventArgs(ulong _TableID, long _DealID, SBPokerPlayerInfo _Player, ulong _EventID) : base(_TableID, _DealID, _Player, _EventID)
	{
	}

	public override void Invoke()
	{
		EventSink.InvokeSBPokerPlayerDecision(this);
	}
}
