/*
 * A party tournament: adds its kind, read from TYPE, to the base tournament fields, takes its
 * banner hour limits from the remote config rather than from the node, and logs banner events
 * under the "party" kind.
 */
using System.Xml.Linq;

/// <summary>
/// A scheduled party tournament of the login reply; its banner hours come from the remote config.
/// </summary>
public class PartyInfo : TournamentInfo
{
    public PokerPartyType Type;

    public PartyInfo()
    {
    }

    public PartyInfo(XElement _Node) : base(_Node)
    {
        if (_Node == null)
            return;
        Type = _Node.GetEnumAttr("TYPE", PokerPartyType.None, true);
    }

    public override int BannerBeforeStartMaxHours
    {
        get { return RemoteConfig.PartyBannerBeforeStartMaxHours; }
    }

    public override int BannerBeforeFinishMaxHours
    {
        get { return RemoteConfig.PartyBannerBeforeFinishMaxHours; }
    }

    public override void LogBannerStats(BannerStatsEventType _Type, string _PlaceID)
    {
        // An active party logs ACTIVE with its finish time, an upcoming one logs SOON with its
        // start time, and any other logs PAST with its finish time.
        StatisticManager.LogBannerStats(_Type, _PlaceID, ID.ToString(), "party", -1.0, string.Empty, IsActive ? BannerEventState.ACTIVE : (IsUpcoming ? BannerEventState.SOON : BannerEventState.PAST), Utility.ConvertToUnixMilliTimeStamp(IsUpcoming ? StartTime : FinishTime));
    }
}
