using System.Xml.Linq;

/// <summary>
/// A scheduled boost tournament of the login reply; its banner hours come from the remote config.
/// </summary>
public class BoostTournamentInfo : TournamentInfo
{
    public BoostTournamentInfo()
    {
    }

    public BoostTournamentInfo(XElement _Node) : base(_Node)
    {
    }

    public override int BannerBeforeStartMaxHours
    {
        get { return RemoteConfig.BoostBannerBeforeStartMaxHours; }
    }

    public override int BannerBeforeFinishMaxHours
    {
        get { return RemoteConfig.BoostBannerBeforeFinishMaxHours; }
    }

    public override void LogBannerStats(BannerStatsEventType _Type, string _PlaceID)
    {
        StatisticManager.LogBannerStats(_Type, _PlaceID, ID.ToString(), "boost", -1.0, string.Empty, IsActive ? BannerEventState.ACTIVE : (IsUpcoming ? BannerEventState.SOON : BannerEventState.PAST), Utility.ConvertToUnixMilliTimeStamp(IsUpcoming ? StartTime : FinishTime));
    }
}
