using System.Xml.Linq;

/// <summary>
/// A roulette bet: the numbers it covers, the stake and what the server paid for it (0 for a lost
/// bet). On the wire CELL is the cell hash (Cell.GetHashForCellTypes), as in the bet requests.
/// </summary>
public class RouletteBetInfo : PlayerBetInfo
{
	#region Public members
	public CellType[]	Cells;
	public double		Amount;
	public double		Payout;
	#endregion

	#region Public methods
	public RouletteBetInfo()
	{
		Cells = new CellType[0];
	}

	public RouletteBetInfo(XElement _Bet) : base(_Bet)
	{
		Cells	= Cell.GetCellTypesByHash(_Bet.GetULongAttr("CELL", 0UL));
		Amount	= _Bet.GetDoubleAttr("AMOUNT", 0.0);
		Payout	= _Bet.GetDoubleAttr("PAYOUT", 0.0);
	}
	#endregion
}
