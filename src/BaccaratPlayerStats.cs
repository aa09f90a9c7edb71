using System.Xml.Linq;

public class BaccaratPlayerStats : PlayerStats
{
    public CardInfo[] BestHand;

    public BaccaratPlayerStats(XElement _PlayerStats)
        : base(_PlayerStats)
    {
        // The best hand is present only when a COST element exists; otherwise BestHand stays null.
        XElement xelement = _PlayerStats.SelectSingleElement("/COST");
        if (xelement != null)
        {
            this.BestHand = CardInfo.ParseAll(xelement.SelectElements("/CARD"));
        }
    }

    public BaccaratPlayerStats()
    {
    }
}
