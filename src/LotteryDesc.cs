/*
 * Turns a lottery XML node into a seed plus two ordered lists of value-and-happened pairs:
 * multipliers and coefficients. The Add methods append in call order, so each list follows the
 * element order in the node.
 */
using System.Collections.Generic;
using System.Xml.Linq;

//-------------------------------------------------------------
public class LotteryDesc
{
    //-------------------------------------------------------------
    public LotteryDesc()
    {
        // The lists start empty so that Parse and the Add methods can append without null checks.
        // Their setters are private, but callers can still change the list contents.
        Multipliers = new List<Element>();
        Coefficients = new List<Element>();
    }

    //-------------------------------------------------------------
    public List<Element> Multipliers { get; private set; }
    public List<Element> Coefficients { get; private set; }
    public string Seed { get; set; }

    //-------------------------------------------------------------
    public void AddMultiplier(double _Value, bool _Happened)
    {
        Multipliers.Add(new Element(_Value, _Happened));
    }

    //-------------------------------------------------------------
    public void AddCoefficient(double _Value, bool _Happened)
    {
        Coefficients.Add(new Element(_Value, _Happened));
    }

    //-------------------------------------------------------------
    /// <summary>
    /// Splits _LotteryNode into <see cref="LotteryDesc"/> for using in films
    /// </summary>
    /// <param name="_LotteryNode">Xml node of Game round end by LOTTERY_END command (STARTED_LOTO_ITEM node)</param>
    /// <returns>Splitted lottery ready to use in <see cref="LotteryItem"/> times calculation</returns>
    public static LotteryDesc Parse(XElement _LotteryNode)
    {
        LotteryDesc _LotteryDesc = new LotteryDesc();

        var _Multipliers = _LotteryNode.SelectElements("/MULTIPLIERS/MULTIPLIER");
        var _Coefficients = _LotteryNode.SelectElements("/COEFFICIENTS/COEFFICIENT");

        // A missing SEED attribute leaves Seed as an empty string rather than null.
        _LotteryDesc.Seed = _LotteryNode.GetStrAttr("SEED", string.Empty);

        // Multipliers are read before coefficients, but each kind goes into its own list, so the
        // order between the two groups has no effect.
        foreach (var multiplier in _Multipliers)
        {
            _LotteryDesc.AddMultiplier(
                multiplier.GetDoubleAttr("VALUE"),
                multiplier.GetBoolAttr("HAPPENED"));
        }

        foreach (var coefficient in _Coefficients)
        {
            _LotteryDesc.AddCoefficient(
                coefficient.GetDoubleAttr("VALUE"),
                coefficient.GetBoolAttr("HAPPENED"));
        }

        return _LotteryDesc;
    }

    //-------------------------------------------------------------
    public class Element
    {
        public Element(double _Value, bool _Happened)
        {
            Value = _Value;
            Happened = _Happened;
        }

        /// <summary>
        /// Value and Happened are set only in the constructor, so an element does not change after
        /// parsing.
        /// </summary>
        public double Value { get; private set; }
        public bool Happened { get; private set; }
    }
}
