using System.Xml.Linq;

/// <summary>
/// A desk of a poker tournament (Sit&amp;Go, Shootout, Boost, MTT): the desk plus the tournament's
/// pot, buy-in and fee.
/// </summary>
public class PokerTournamentTableInfo : PokerTableInfo
{
	public double TournamentPot;
	public long TournamentBuyIn;
	public long TournamentFee;

	public PokerTournamentTableInfo()
	{
	}

	public PokerTournamentTableInfo(XElement _Table, GameID _GameID) : base(_Table, _GameID)
	{
		TournamentPot = _Table.GetDoubleAttr("TN_POT", 0d);
		TournamentBuyIn = _Table.GetLongAttr("TN_BUYIN", 0L);
		TournamentFee = _Table.GetLongAttr("TN_FEE", 0L);
	}
}
