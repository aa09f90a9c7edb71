public delegate void BoostTournamentInviteEventHandler(BoostTournamentInviteEventArgs _Args);

/// <summary>
/// Invitation to a boost tournament: buy-in and fee as separate longs, plus the player and rebuy
/// counts.
/// </summary>
public class BoostTournamentInviteEventArgs : ServerEventArgs
{
	public int Category
	{
		get;
		private set;
	}

	public long BuyIn
	{
		get;
		private set;
	}
	
	public long Fee
	{
		get;
		private set;
	}

	public int Players
	{
		get;
		private set;
	}

	public int Rebuys
	{
		get;
		private set;
	}

	public BoostTournamentInviteEventArgs(int _Category, long _BuyIn, long _Fee, int _Players, int _Rebuys)
	{
		Category = _Category;
		BuyIn = _BuyIn;
		Fee = _Fee;
		Players = _Players;
		Rebuys = _Rebuys;
	}
}
