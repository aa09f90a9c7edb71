/*
 * Models a purchase bonus read from XML: id, progress, finish time and ranks sorted by required
 * value. Parse returns null for a missing node or when every rank is claimed. It turns the
 * remaining-milliseconds attribute into a local finish time at parse time, from which Timeout and
 * IsEnabled count down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

public class PurchaseBonus {

    public PurchaseBonus()
    {
    }
    
    public PurchaseBonus(ulong _ID, int _CurrentProgress, DateTime _FinishTime, List<Rank> _Ranks)
    {
        ID = _ID;
        CurrentProgress = _CurrentProgress;
        FinishTime = _FinishTime;
        Ranks = _Ranks;
    }

    public class Rank
    {        
        public Rank()
        {            
        }
        
        public Rank(Reward _Rewards, bool _Claimed, bool _Achieved, long _RequiredValue, ulong _ID)
        {
            Rewards = _Rewards;
            Claimed = _Claimed;
            Achieved = _Achieved;
            RequiredValue = _RequiredValue;
            ID = _ID;
        }        
               
        public ulong ID
        {
            get; 
            private set;
        }

        public long RequiredValue
        {
            get;
            private set;
        }

        public bool Achieved
        {
            get; 
            private set;
        }

        public bool Claimed
        {
            get; 
            private set;
        }

        public Reward Rewards
        {
            get; 
            private set;
        }
        
        public static List<Rank> ParseAll(IEnumerable<XElement> _Ranks)
        {
            List<Rank> result = new List<Rank>();
            foreach (var rank in _Ranks)
            {
                // Missing attributes default to false or 0; rewards come from the REWARDS/REWARD
                // children.
                result.Add(new Rank(Reward.Parse(rank.SelectElements("REWARDS/REWARD")), 
                    rank.GetBoolAttr("CLAIMED", false), rank.GetBoolAttr("ACHIEVED", false), 
                    rank.GetLongAttr("REQUIRED", 0), rank.GetULongAttr("ID", 0)));
            }
            return result;   
        }
    }

    public ulong ID
    {
        get; 
        private set;
    }

    public long CurrentProgress
    {
        get; 
        private set;
    }

    public DateTime FinishTime
    {
        get; 
        private set;
    }

    public List<Rank> Ranks
    {
        get; 
        private set;
    }
    
    public TimeSpan Timeout
    {
        // Negative once the finish time has passed.
        get { return FinishTime - DateTime.Now; }
    }

    public bool IsEnabled
    {
        // Enabled while time remains and at least one rank is unclaimed; an empty rank list counts
        // as all claimed.
        get { return FinishTime > DateTime.Now && !Ranks.All(_Rank => _Rank.Claimed); }
    }

    public static PurchaseBonus Parse(XElement _Node)
    {
        if (_Node == null)            
            return null;

        List<Rank> ranks = Rank.ParseAll(_Node.SelectElements("RANKS/RANK"));
        // OrderBy is stable, so ranks with equal RequiredValue keep their XML order.
        ranks = new List<Rank>(ranks.OrderBy(_Rank => _Rank.RequiredValue));
        // This also returns null when the node has no ranks, since All is true for an empty list.
        if (ranks.All(_Rank => _Rank.Claimed))
            return null;
        
        // A missing MILLIS_TILL_FINISH gives a finish time of now, so the bonus is already
        // disabled.
        var result = new PurchaseBonus(_Node.GetULongAttr("ID", 0), _Node.GetIntAttr("AMOUNT", 0), 
            DateTime.Now.AddMilliseconds(_Node.GetDoubleAttr("MILLIS_TILL_FINISH", 0)), ranks);

        return result;
    }    
}
