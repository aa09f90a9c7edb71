/*
 * Tournament info for roulette sit-and-go events that takes its banner time windows from remote
 * config and logs banner statistics under the "roulette_sitngo" kind.
 */
using System.Xml.Linq;

public class RouletteSitNGoInfo : TournamentInfo
{
	public override int BannerBeforeStartMaxHours
	{
		get
		{
			return RemoteConfig.RouletteSitNGoBannerBeforeStartMaxHours;
		}
	}

	public override int BannerBeforeFinishMaxHours
	{
		get
		{
			return RemoteConfig.RouletteSitNGoBannerBeforeFinishMaxHours;
		}
	}

	public RouletteSitNGoInfo()
	{
	}

	public RouletteSitNGoInfo(XElement _Node)
		: base(_Node)
	{
	}

	public override void LogBannerStats(BannerStatsEventType _Type, string _PlaceID)
	{
		// The state is SOON unless IsActive is true, and the timestamp is the finish time in Unix
		// milliseconds, or the start time when IsSoon is true.
		StatisticManager.LogBannerStats(_Type, _PlaceID, ID.ToString(), "roulette_sitngo", -1.0, string.Empty, (!IsActive) ? BannerEventState.SOON : BannerEventState.ACTIVE, (!IsSoon) ? Utility.ConvertToUnixMilliTimeStamp(FinishTime) : Utility.ConvertToUnixMilliTimeStamp(StartTime));
	}
}
