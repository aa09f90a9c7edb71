using System.Xml.Linq;

/// <summary>
/// A multi-table tournament desk type: buy-in, fee and the minutes between blind rises; the prizes
/// come from the payout table of the room. Sorted by buy-in.
/// </summary>
public class PokerMTTCategory : PokerCategory
{
	public long TournamentBuyIn { get; set; }

	public long TournamentFee { get; set; }

	public int IncreaseBetRate;

	public override long SortValue
	{
		get { return TournamentBuyIn; }
	}

	public PokerMTTCategory(XElement _Category) : base(_Category)
	{
		TournamentBuyIn = _Category.GetLongAttr("TN_BUYIN", 0L);
		TournamentFee = _Category.GetLongAttr("TN_FEE", 0L);
		IncreaseBetRate = _Category.GetIntAttr("INCREASE_BET_RATE", 0);
	}
}
