/*
 * Player ranking entries read from JACKPOT_RANK elements or built directly. GetRankGaps finds runs
 * of ranks that are missing between listed entries and after the last one.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;

public class SlotsJackpotRankInfo
{
	public readonly PlayerInfo PlayerInfo;
	public readonly int Rank;
	public readonly long Stars;
	public readonly long Payout;

	public SlotsJackpotRankInfo(XElement _Node)
	{
		PlayerInfo = new PlayerInfo(_Node.SelectSingleElement("PLAYER"));
		Rank = _Node.GetIntAttr("RANK", 0);
		Stars = _Node.GetLongAttr("STARS", 0);
		Payout = _Node.GetLongAttr("PAYOUT", 0);
	}
	
	/// <summary>
	/// Entries built locally default to rank -1.
	/// </summary>
	public SlotsJackpotRankInfo(PlayerInfo _PlayerInfo, long _Stars = 0, long _Payout = 0, int _Rank = -1)
	{
		PlayerInfo = _PlayerInfo;
		Rank = _Rank;
		Stars = _Stars;
		Payout = _Payout;
	}

	public static SlotsJackpotRankInfo[] ParseAll(IEnumerable<XElement> _Nodes)
	{
		// Sorts by ascending rank, which GetRankGaps depends on.
		return _Nodes.Select(_Node => new SlotsJackpotRankInfo(_Node)).OrderBy(_Info => _Info.Rank).ToArray();
	}
	
	/// <summary>
	/// Maps the array index of an entry to the number of ranks missing after it. For example, ranks
	/// 1, 2 and 5 give {1: 2}, and with _PlaceCount 10 they also give {2: 4}.
	/// </summary>
	public static Dictionary<int, int> GetRankGaps(SlotsJackpotRankInfo[] _RankInfos, int? _PlaceCount = null)// last rank index, gap count
	{
		Dictionary<int, int> _RankGaps = new Dictionary<int, int>();

		if (_RankInfos != null && _RankInfos.Length > 0)
		{
			for (int _Index = 0; _Index < _RankInfos.Length - 1; _Index++)
			{
				int _NextIndex = _Index + 1;
				SlotsJackpotRankInfo _Rank = _RankInfos[_Index];
				SlotsJackpotRankInfo _NextRank = _RankInfos[_NextIndex];
				if (_Rank != null && _NextRank != null && _NextRank.Rank - _Rank.Rank > 1)
				{
					_RankGaps[_Index] = _NextRank.Rank - _Rank.Rank - 1;
				}
			}

			if (_PlaceCount.HasValue)
			{
				int _Index = _RankInfos.Length - 1;
				// A null last entry uses int.MaxValue, so the trailing check fails and no gap is
				// added.
				int _Rank = _RankInfos[_Index] != null ? _RankInfos[_Index].Rank : int.MaxValue;
				if (_PlaceCount.Value - _Rank > 1)
				{
					_RankGaps[_Index] = _PlaceCount.Value - _Rank - 1;
				}
			}
		}
		return _RankGaps;
	}
}
