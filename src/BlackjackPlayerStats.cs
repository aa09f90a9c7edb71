/*
 * Extends player stats with a best hand parsed from the CARD children of COST, left null when COST
 * is absent.
 */
using System.Xml.Linq;

public class BlackjackPlayerStats : PlayerStats {
	public CardInfo[]	BestHand;

	public BlackjackPlayerStats(XElement _PlayerStats) : base(_PlayerStats)
	{
		var cost				= _PlayerStats.SelectSingleElement("/COST");
		if(cost != null) {
			BestHand			= CardInfo.ParseAll(cost.SelectElements("/CARD"));
		}
	}
	public BlackjackPlayerStats() {}
}
