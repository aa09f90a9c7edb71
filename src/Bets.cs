/*
 * Holds a minimum and maximum bet, given directly or read from the MIN_BET and MAX_BET attributes.
 */
using System.Xml.Linq;



public class Bets
{
    public double Min;
    public double Max;

    public Bets()
    {

    }

    public Bets(double _MinAmount, double _MaxAmount)
    {
        this.Min = _MinAmount;
        this.Max = _MaxAmount;
    }

    public Bets(XElement _Element)
    {
        this.Min = _Element.GetDoubleAttr("MIN_BET");
        this.Max = _Element.GetDoubleAttr("MAX_BET");
    }

    public override string ToString()
    {
        // Prints the raw doubles, for example 5 and 100 give "$5/100".
        return string.Format("${0}/{1}", this.Min, this.Max);
    }
}
