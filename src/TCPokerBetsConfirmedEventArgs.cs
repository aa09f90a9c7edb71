using Network;

/// <summary>
/// A three-card poker player confirmed the bets of the deal.
/// </summary>
public class TCPokerBetsConfirmedEventArgs : PVEPokerPlayerEventArgs<ThreeCardPokerPlayerInfo>
{
	public TCPokerBetsConfirmedEventArgs(ulong _TableID, long _DealID, ThreeCardPokerPlayerInfo _Player, ulong _EventID) : base(_TableID, _DealID, _Player, _EventID)
	{
	}

	public override void Invoke()
	{
		EventSink.InvokeTCPokerBetsConfirmed(this);
	}
}
