/*
 * Builds a marathon bonus from an XML node and works out its timing from the moment it is parsed.
 * FinishTime is the current time plus MILLIS_TILL_NEXT_DAY. The offer window runs one extra day
 * past FinishTime for each EMPTY day. Parse fills rewards from REWARDS/REWARD and days from
 * DAYS/DAY, and returns null for a missing or CLAIMED node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

public class MarathonBonus
{
    public int ID { get; private set; }
    public Reward Rewards { get; private set; }

    public DateTime FinishTime { get; private set; }
    public List<MarathonDay> Days { get; private set; }

    public bool Achieved { get; private set; }

    public TimeSpan Timeout
    {
        // Recomputed on every read and goes negative once FinishTime has passed.
        get { return this.FinishTime - DateTime.Now; }
    }
    public DateTime OfferFinishTime
    {
        // Each EMPTY day adds one day; e.g. FinishTime two hours ahead with 3 EMPTY days gives an
        // offer end three days and two hours ahead.
        get { return this.FinishTime + TimeSpan.FromDays(this.Days.Count(_Day => _Day.State == DayState.EMPTY)); }
    }

    public bool IsEnabled
    {
        get { return this.OfferFinishTime > DateTime.Now; }
    }

    public bool IsTodayCompleted
    {
        // False on an empty day list, and false while the current day is in any state other than
        // COMPLETED.
        get { return this.Days.Any(d => d.IsCurrent && d.State == DayState.COMPLETED); }
    }

    public enum DayState
    {
        EMPTY,
        FAILED,
        BOUGHT,
        COMPLETED
    }

    public class MarathonDay
    {
        public int ID { get; set; }
        public DayState State { get; set; }
        public long Price { get; set; }
        public bool IsCurrent { get; set; }

        public static List<MarathonDay> ParseAll(IEnumerable<XElement> _Days)
        {
            List<MarathonDay> descriptions = new List<MarathonDay>();
            foreach (XElement day in _Days)
            {
                DayState dayState = DayState.EMPTY;
                // Enum.Parse is case-sensitive and throws on an unknown name; the error is logged
                // and the day keeps EMPTY.
                try { dayState = (DayState)Enum.Parse(typeof(DayState), day.GetStrAttr("STATE", "EMPTY")); }
                catch (Exception ex) { Print.LogError("[MarathonBonusDesc] DayState parse error: " + ex.Message); }
                descriptions.Add(new MarathonDay
                {
                    ID = day.GetIntAttr("ID", 0),
                    State = dayState,
                    Price = day.GetIntAttr("FIXCOST", 0),
                    IsCurrent = day.GetBoolAttr("CURRENT", false)
                });
            }
            return descriptions;
        }
    }

    public static MarathonBonus Parse(XElement _Node)
    {
        if (_Node == null)
        {
            return(null);
        }

        // A claimed bonus gives null just like a missing node, so callers cannot tell the two
        // apart.
        if (_Node.GetBoolAttr("CLAIMED", false) == true)
        {
            return(null);
        }

        return(new MarathonBonus
            {
                ID = _Node.GetIntAttr("ID", -1),
                Achieved = _Node.GetBoolAttr("ACHIEVED", false),
                FinishTime = DateTime.Now.AddMilliseconds(_Node.GetDoubleAttr("MILLIS_TILL_NEXT_DAY", 0)),
                Rewards = Reward.Parse(_Node.SelectElements("REWARDS/REWARD")),
                Days = MarathonDay.ParseAll(_Node.SelectElements("DAYS/DAY"))
            });
    }
}
