/*
 * Extends the base player stats with the best hand, read from CARD elements under COST; without
 * COST, BestHand stays null.
 */
using System.Xml.Linq;

public class BaccaratPlayerStats : PlayerStats
{
    public CardInfo[] BestHand;

    public BaccaratPlayerStats(XElement _PlayerStats)
        : base(_PlayerStats)
    {
        XElement costNode = _PlayerStats.SelectSingleElement("/COST");
        if (costNode != null)
        {
            this.BestHand = CardInfo.ParseAll(costNode.SelectElements("/CARD"));
        }
    }

    public BaccaratPlayerStats()
    {
    }
}
