using System;
using System.Xml.Linq;

/// <summary>
/// Blackjack table category: the bet limits of one hand, the most a player may bet in total and
/// the chips offered, read from the login reply's BLACKJACK_LOBBY categories.
/// </summary>
public class BlackjackCategory : Category
{
    public double MinBet;
    public double MaxBet;
    public double Total;

    public long[] Chips;

    public BlackjackCategory()
    {

    }

    public BlackjackCategory(string _CategoryID)
        : base(_CategoryID)
    {

    }

    /// <summary>
    /// Read as the baccarat categories are: a missing BALANCE_MIN makes the category unreachable,
    /// a missing TOTAL_BET leaves the total unlimited.
    /// </summary>
    public BlackjackCategory(XElement _Category)
    {
        if (_Category == null)
        {
            throw new Exception("Error in XML-response format: Node not found");
        }
        ID = _Category.GetStrAttr("ID", string.Empty);
        MinBalance = _Category.GetLongAttr("BALANCE_MIN", long.MaxValue);
        Total = _Category.GetDoubleAttr("TOTAL_BET", double.MaxValue);
        Chips = ParseAllChips(_Category.SelectElements("CHIPS/CHIP"));
        Buyin = ParseBuyin(_Category.SelectSingleElement("BUYIN"));
        MinBet = _Category.GetDoubleAttr("MIN_BET");
        MaxBet = _Category.GetDoubleAttr("MAX_BET");
    }

    public override long SortValue { get { return (long)MinBet; } }

    /// <summary>
    /// For example "$100/5K".
    /// </summary>
    public override string BetsString()
    {
        return string.Format("${0}/{1}", Utility.CashToCompactString(MinBet), Utility.CashToCompactString(MaxBet));
    }
}
