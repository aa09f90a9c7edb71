/*
 * Holds the state of one collection read from XML attributes: its state, per-suit-group counts,
 * build progress, skip cost and next-update delay. Each instance records its local creation time
 * in Unix milliseconds. IsExpired and GetProgress both measure time elapsed since that moment.
 */
using System;
using System.Xml.Linq;
using UnityEngine;
using System.Linq;

public class Collection
{
    public ulong TypeID;
    public CollectionState State;
    public double SkipCost;
    public int All;
    public int Red;
    public int Black;
    public int Spades;
    public int Clubs;
    public int Hearts;
    public int Diamonds;
    public long BuildProgress;
    public ulong NextRequest;
    public double BornTime;

    public Collection()
    {
    }

    public Collection(ulong _TypeID, CollectionState _State, double _SkipCost, ulong _NextRequest)
    {
        TypeID = _TypeID;
        State = _State;
        SkipCost = _SkipCost;
        NextRequest = _NextRequest;
        BornTime = Utility.GetUnixMilliTimeStamp();
    }

    public Collection(XElement _Collection)
    {
        if (_Collection == null)
        {
            throw new Exception("Error in XML-response format: COLLECTION not found");
        }

        TypeID = _Collection.GetULongAttr("TYPEID");
        // Missing attributes fall back to the defaults given; a missing STATE is read as Built.
        State = _Collection.GetEnumAttr<CollectionState>("STATE", CollectionState.Built, true);
        All = _Collection.GetIntAttr("ALL", 0);
        Red = _Collection.GetIntAttr("RED", 0);
        Black = _Collection.GetIntAttr("BLACK", 0);
        Spades = _Collection.GetIntAttr("SPADES", 0);
        Clubs = _Collection.GetIntAttr("CLUBS", 0);
        Hearts = _Collection.GetIntAttr("HEARTS", 0);
        Diamonds = _Collection.GetIntAttr("DIAMONDS", 0);
        BuildProgress = _Collection.GetLongAttr("BUILDPROGRESS", 0);
        SkipCost = _Collection.GetDoubleAttr("SKIPCOST", 0d);
        // NEXTUPDATE becomes a millisecond delay measured from BornTime.
        NextRequest = _Collection.GetULongAttr("NEXTUPDATE", 0);
        BornTime = Utility.GetUnixMilliTimeStamp();
    }

    public bool IsExpired
    {
        get
        {
            // A zero delay means the collection never expires.
            if (NextRequest == 0)
            {
                return false;
            }
            // Example: with NextRequest 60000, the collection expires once more than 60 s have
            // passed since BornTime.
            return (ulong)(Utility.GetUnixMilliTimeStamp() - BornTime) > NextRequest;
        }
    }

    public long GetProgress()
    {
        if (State != CollectionState.Building)
        {
            return 0;
        }

        // The server's progress is extended by the milliseconds elapsed locally. Example: 5000
        // plus 2000 elapsed gives 7000.
        return BuildProgress + (long)(Utility.GetUnixMilliTimeStamp() - BornTime);
    }

    public int GetCount(CardSuiteGroupType _Type)
    {
        switch (_Type)
        {
            case CardSuiteGroupType.ALL:
                return All;

            case CardSuiteGroupType.RED:
                return Red;

            case CardSuiteGroupType.BLACK:
                return Black;

            case CardSuiteGroupType.SPADES:
                return Spades;

            case CardSuiteGroupType.CLUBS:
                return Clubs;

            case CardSuiteGroupType.HEARTS:
                return Hearts;

            case CardSuiteGroupType.DIAMONDS:
                return Diamonds;
        }

        // Any group not listed yields 0.
        return 0;
    }

    public bool SameInfoAs(Collection _C)
    {
        // Compares state, counts and current progress; TypeID, SkipCost and NextRequest are
        // ignored.
        return _C != null && State == _C.State && All == _C.All && Red == _C.Red && Black == _C.Black && Diamonds == _C.Diamonds
                          && Spades == _C.Spades && Clubs == _C.Clubs && Hearts == _C.Hearts && GetProgress() == _C.GetProgress();
    }
}
