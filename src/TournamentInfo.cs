using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// A scheduled tournament of the login reply (weekly, boost, MTT, party, roulette sit&go): its
/// ID and its start and finish times (attributes ID, START, FINISH, in Unix milliseconds).
/// </summary>
public class TournamentInfo
{
    public int ID;
    public DateTime StartTime;
    public DateTime FinishTime;

    public TournamentInfo()
    {
    }

    public TournamentInfo(XElement _Node)
    {
        if (_Node == null)
            return;
        ID = _Node.GetIntAttr("ID", 0);
        StartTime = _Node.GetDateTimeAttr("START", DateTime.MinValue);
        FinishTime = _Node.GetDateTimeAttr("FINISH", DateTime.MinValue);
    }

    #region Properties
    /// <summary>
    /// Hours before the start during which the tournament is announced as soon.
    /// </summary>
    public virtual int BannerBeforeStartMaxHours
    {
        get { return 24; }
    }

    /// <summary>
    /// Hours before the finish during which the tournament is shown as finishing soon.
    /// </summary>
    public virtual int BannerBeforeFinishMaxHours
    {
        get { return 24; }
    }

    public TimeSpan TimeToStart
    {
        get { return StartTime - DateTime.Now; }
    }

    public TimeSpan TimeToFinish
    {
        get { return FinishTime - DateTime.Now; }
    }

    public bool IsUpcoming
    {
        get { return DateTime.Now < StartTime; }
    }

    public bool IsActive
    {
        get { return StartTime <= DateTime.Now && DateTime.Now < FinishTime; }
    }

    public bool IsPrevious
    {
        get { return FinishTime <= DateTime.Now; }
    }

    /// <summary>
    /// Upcoming and close enough to its start to be announced in the banners.
    /// </summary>
    public bool IsAnnounced
    {
        get { return IsUpcoming && TimeToStart.TotalHours <= BannerBeforeStartMaxHours; }
    }

    public bool IsSoon
    {
        get { return IsAnnounced; }
    }

    public bool IsFinishedSoon
    {
        get { return IsActive && TimeToFinish.TotalHours <= BannerBeforeFinishMaxHours; }
    }
    #endregion

    public virtual void LogBannerStats(BannerStatsEventType _Type, string _PlaceID)
    {
    }

    /// <summary>
    /// Builds a T from each node through its (XElement) constructor.
    /// </summary>
    public static T[] ParseAll<T>(IEnumerable<XElement> _Nodes) where T : TournamentInfo
    {
        if (_Nodes == null)
            return new T[0];
        return _Nodes.Select(_Node => (T)Activator.CreateInstance(typeof(T), _Node)).ToArray();
    }
}
