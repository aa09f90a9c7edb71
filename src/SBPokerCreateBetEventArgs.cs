using Network;

/// <summary>
/// A SB poker player placed a bet; the player holds the bets.
/// </summary>
public class SBPokerCreateBetEventArgs : PVEPokerPlayerEventArgs<SBPokerPlayerInfo>
{
	public SBPokerCreateBetEventArgs(ulong _TableID, long _DealID, SBPokerPlayerInfo _Player, ulong _EventID) : base(_TableID, _DealID, _Player, _EventID)
	{
	}

	public override void Invoke()
	{
		EventSink.InvokeSBPokerCreateBet(this);
	}
}
