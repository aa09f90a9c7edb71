/*
 * Roulette table category, built either empty from an ID or from a category XML node. It holds
 * per-cell bet limits keyed by the NUMBERS attribute, and the one-number cell drives sorting and
 * display.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

public class RouletteCategory : Category
{
    public Dictionary<int, BetMinMax> Bets;
    /// <summary>
    /// Limits for bets covering one number, taken from Bets key 1, or an empty BetMinMax when that
    /// key is absent.
    /// </summary>
    public BetMinMax Cell;
    public override long SortValue { get { return (long)Cell.MinBet; } }
    public double Total;

    public long[] Chips;

    public RouletteCategory(string _CategoryID) : base(_CategoryID)
    {
        Bets = new Dictionary<int, BetMinMax>();
        Chips = new long[1];
        Cell = new BetMinMax();
    }

    /// <summary>
    /// Missing BALANCE_MIN or TOTAL attributes default to their type's maximum value.
    /// </summary>
    public RouletteCategory(XElement _Category)
    {
        if (_Category == null)
        {
            throw new Exception("Error in XML-response format: Node not found");
        }

        ID = _Category.GetStrAttr("ID", string.Empty);

        Buyin = ParseBuyin(_Category.SelectSingleElement("BUYIN"));
        MinBalance = _Category.GetLongAttr("BALANCE_MIN", long.MaxValue);
        Chips = ParseAllChips(_Category.SelectElements("CHIPS/CHIP"));
        Total = _Category.SelectSingleElement("BETS").GetDoubleAttr("TOTAL", double.MaxValue);
        Bets = ParseBetsByCells(_Category.SelectElements("BETS/BET"));

        if (!Bets.TryGetValue(1, out Cell))
        {
            Cell = new BetMinMax();
        }
    }

    public override string BetsString()
    {
        string str_min_bet = Utility.CashToCompactString(Cell.MinBet);
        string str_max_bet = Utility.CashToCompactString(Cell.MaxBet);

        // Joins the compact minimum and maximum as "$min/max".
        return string.Format("${0}/{1}", str_min_bet, str_max_bet);
    }

    private static Dictionary<int, BetMinMax> ParseBetsByCells(IEnumerable<XElement> _Types)
    {
        if (_Types == null)
        {
            throw new Exception("Error in LOGIN response format: Node BETS not found");
        }

        Dictionary<int, BetMinMax> bets = new Dictionary<int, BetMinMax>();

        foreach (XElement t in _Types)
        {
            // When several BET nodes share a NUMBERS value, only the first is kept; nodes without
            // NUMBERS go under key 0.
            if (bets.ContainsKey(t.GetIntAttr("NUMBERS", 0)))
                continue;

            bets.Add
            (
                t.GetIntAttr("NUMBERS", 0),
                new BetMinMax()
                {
                    MinBet = t.GetDoubleAttr("MIN_AMOUNT", 0),
                    MaxBet = t.GetDoubleAttr("MAX_AMOUNT", 0)
                }
            );
        }
        return bets;
    }
}
