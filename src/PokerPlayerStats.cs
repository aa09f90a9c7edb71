using System.Xml.Linq;

public class PokerPlayerStats : PlayerStats
{
	public WinnerCost BestHand;

	public PokerPlayerStats(XElement _PlayerStats) : base(_PlayerStats)
	{
		// The best hand is read only when a COST element exists; otherwise BestHand stays null.
		BestHand = WinnerCost.Parse(_PlayerStats.SelectSingleElement("/COST"));
	}

	public PokerPlayerStats() {}
}
