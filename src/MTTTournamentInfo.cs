using System.Xml.Linq;

/// <summary>
/// A scheduled mtt tournament of the login reply; its banner hours come from the remote config.
/// </summary>
public class MTTTournamentInfo : TournamentInfo
{
    public MTTTournamentInfo()
    {
    }

    public MTTTournamentInfo(XElement _Node) : base(_Node)
    {
    }

    public override int BannerBeforeStartMaxHours
    {
        get { return RemoteConfig.MTTBannerBeforeStartMaxHours; }
    }

    public override int BannerBeforeFinishMaxHours
    {
        get { return RemoteConfig.MTTBannerBeforeFinishMaxHours; }
    }

    public override void LogBannerStats(BannerStatsEventType _Type, string _PlaceID)
    {
        StatisticManager.LogBannerStats(_Type, _PlaceID, ID.ToString(), "mtt", -1.0, string.Empty, IsActive ? BannerEventState.ACTIVE : (IsUpcoming ? BannerEventState.SOON : BannerEventState.PAST), Utility.ConvertToUnixMilliTimeStamp(IsUpcoming ? StartTime : FinishTime));
    }
}
