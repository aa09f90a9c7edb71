/*
 * Reads a jackpot record from XML attributes, where a missing attribute gives 0 or an empty
 * string. Star rankings and prize rankings are read from JACKPOT_RANK children and sorted by rank.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;

public class SlotsJackpotInfo
{
	public readonly int ID;
	public readonly long StartTime;
	public readonly SlotsType SlotsType;
	public readonly string CategoryID;
	public readonly long Amount;
	public readonly int PlayersCount;
	public readonly int PlacesCount;

	public readonly SlotsJackpotRankInfo[] StarRankInfos;
	public readonly SlotsJackpotRankInfo[] PrizeRankInfos;

	public SlotsJackpotInfo(XElement _Node)
	{
		ID = _Node.GetIntAttr("ID", 0);
		StartTime = _Node.GetLongAttr("STARTS", 0L);
		// The TYPE value is cast to SlotsType without checking; when it is missing the result is
		// value 0.
		SlotsType = (SlotsType)_Node.GetIntAttr("TYPE", 0);
		CategoryID = _Node.GetStrAttr("CATEGORY_ID", string.Empty);
		Amount = _Node.GetLongAttr("PRIZE", 0L);
		PlayersCount = _Node.GetIntAttr("PLAYERS", 0);
		PlacesCount = _Node.GetIntAttr("WINNING_PLACES", 0);

		XElement _StarRanksNode = _Node.SelectSingleElement("STAR_RANKS");
		// When STAR_RANKS or PRIZE_RANKS is absent the array stays null rather than empty, so
		// readers need a null check.
		if (_StarRanksNode != null)
		{
			StarRankInfos = SlotsJackpotRankInfo.ParseAll(_StarRanksNode.SelectElements("JACKPOT_RANK"));
		}

		XElement _PrizeRanksNode = _Node.SelectSingleElement("PRIZE_RANKS");
		if (_PrizeRanksNode != null)
		{
			PrizeRankInfos = SlotsJackpotRankInfo.ParseAll(_PrizeRanksNode.SelectElements("JACKPOT_RANK"));
		}
	}

	public static SlotsJackpotInfo[] ParseAll(IEnumerable<XElement> _Nodes)
	{
		return _Nodes.Select(_Node => new SlotsJackpotInfo(_Node)).ToArray();
	}
}
