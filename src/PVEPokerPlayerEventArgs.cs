using Network;

/// <summary>
/// A move of one player in a deal of three-card or SB poker (a bet, confirmed bets, a decision),
/// carrying the player as the server sent it.
/// </summary>
public abstract class PVEPokerPlayerEventArgs<T> : GameEventArgs where T : PlayerInfo
{
	protected PVEPokerPlayerEventArgs(ulong _TableID, long _DealID, T _Player, ulong _EventID) : base(_TableID, _EventID)
	{
		DealID = _DealID;
		Player = _Player;
	}

	public long DealID { get; private set; }

	public T Player { get; private set; }
}
