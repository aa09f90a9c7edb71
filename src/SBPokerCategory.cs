/*
 * Holds one table category's limits, built either from an ID alone with an empty five-slot chip
 * array, or from an XML category node whose ID, buy-in, minimum balance, chips and bet range are
 * read out; categories sort by their minimum bet.
 */
using System;
using System.Xml.Linq;

public class SBPokerCategory : Category
{
	public long 	MinBet;
	public long 	MaxBet;
    public long[]  	Chips;

	public SBPokerCategory(string _CategoryID) : base(_CategoryID)
	{
        Chips = new long[5];
	}

	public SBPokerCategory(XElement _Category)
	{
		if (_Category == null)
			throw new Exception("Error in XML-response format: Node not found");

		ID = _Category.GetStrAttr("ID", string.Empty);
		Buyin = ParseBuyin(_Category.SelectSingleElement("BUYIN"));
		MinBalance = _Category.GetLongAttr("BALANCE_MIN", long.MaxValue);
		Chips = ParseAllChips(_Category.SelectElements("CHIPS/CHIP", null));
		MinBet = _Category.GetLongAttr("MIN_BET");
		MaxBet = _Category.GetLongAttr("MAX_BET");
	}

	public override long SortValue
	{
		get { return MinBet; }
	}

	public override string BetsString()
	{
		return Utility.TwoBetsString(MinBet, MaxBet);
	}
}
