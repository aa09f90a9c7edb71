using Network;

/// <summary>
/// A SB poker player confirmed the bets of the deal.
/// </summary>
public class SBPokerBetsConfirmedEventArgs : PVEPokerPlayerEventArgs<SBPokerPlayerInfo>
{
	public SBPokerBetsConfirmedEventArgs(ulong _TableID, long _DealID, SBPokerPlayerInfo _Player, ulong _EventID) : base(_TableID, _DealID, _Player, _EventID)
	{
	}

	public override void Invoke()
	{
		EventSink.InvokeSBPokerBetsConfirmed(this);
	}
}
