/*
 * Builds a baccarat table category from its XML node, reading bet limits, total bet, chips and
 * buy-in. It exposes the minimum bet for sorting and a compact limits string.
 */
using System;
using System.Linq;
using System.Xml.Linq;

public class BaccaratCategory : Category
{
    public double MinBet;
    public double MaxBet;
    public Bets Bets;
    public double Total;

    public long[] Chips;

    public BaccaratCategory()
    {

    }

    public BaccaratCategory(string _CategoryID)
        : base(_CategoryID)
    {

    }

    public BaccaratCategory(XElement _Category)
    {
        if (_Category == null)
        {
			throw new Exception("Error in XML-response format: Node not found");
        }
        ID = _Category.GetStrAttr("ID", string.Empty);
        MinBalance = _Category.GetLongAttr("BALANCE_MIN", long.MaxValue);
        Total = _Category.GetDoubleAttr("TOTAL_BET");
        this.Bets = new Bets(_Category);

        Chips = ParseAllChips(_Category.SelectElements("CHIPS/CHIP"));
		Buyin = ParseBuyin (_Category.SelectSingleElement ("BUYIN"));
        // MinBet and MaxBet repeat the attributes already read into Bets. SortValue and BetsString
        // read Bets, not these fields.
        MinBet = _Category.GetDoubleAttr("MIN_BET");
        MaxBet = _Category.GetDoubleAttr("MAX_BET");
    }    

    /// <summary>
    /// The cast truncates, so a minimum of 2.5 sorts as 2.
    /// </summary>
    public override long SortValue { get { return (long)this.Bets.Min; } }

    public override string BetsString()
    {        
        // Both limits go through the compact cash format, unlike Bets.ToString, which prints raw
        // numbers.
        string minBet = Utility.CashToCompactString( this.Bets.Min );
        string maxBet = Utility.CashToCompactString( this.Bets.Max );

        return string.Format("${0}/{1}", minBet, maxBet);
    }
}
