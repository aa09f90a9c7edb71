/*
 * Holds one three-card poker stake category, with bet limits, total bet and chip values, built
 * either empty from an ID or from a server XML category node.
 */
using System.Xml.Linq;

public class ThreeCardPokerCategory : Category
{
	public long MinBet;
	public long MaxBet;
	public long Total;
	public long[] Chips;

	public ThreeCardPokerCategory(string _CategoryID) : base(_CategoryID)
	{
		// A category made from an ID alone starts with five zero chip values.
		Chips = new long[5];
	}

	public ThreeCardPokerCategory(XElement _Category)
	{
		if (_Category == null)
			throw new System.Exception("Error in XML-response format: Node not found");

		ID = _Category.GetStrAttr("ID", string.Empty);
		Buyin = ParseBuyin(_Category.SelectSingleElement("BUYIN"));
		MinBalance = _Category.GetLongAttr("BALANCE_MIN", long.MaxValue);
		Chips = ParseAllChips(_Category.SelectElements("CHIPS/CHIP"));
		Total = _Category.GetLongAttr("TOTAL_BET");
		MinBet = _Category.GetLongAttr("MIN_BET");
		MaxBet = _Category.GetLongAttr("MAX_BET");
	}

    public override long SortValue
    {
        // Categories sort by their minimum bet.
        get { return MinBet; }
    }

	public override string BetsString()
	{
		return Utility.TwoBetsString(MinBet, MaxBet);
	}
}
