using Network;

/// <summary>
/// A three-card poker player placed a bet; the player holds the bets.
/// </summary>
public class TCPokerCreateBetEventArgs : PVEPokerPlayerEventArgs<ThreeCardPokerPlayerInfo>
{
	public TCPokerCreateBetEventArgs(ulong _TableID, long _DealID, ThreeCardPokerPlayerInfo _Player, ulong _EventID) : base(_TableID, _DealID, _Player, _EventID)
	{
	}

	public override void Invoke()
	{
		EventSink.InvokeTCPokerCreateBet(this);
	}
}
