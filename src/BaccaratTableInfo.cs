using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using UnityEngine;

public class BaccaratTableInfo : TableInfo
{
    public int BankerValue;

    [System.Xml.Serialization.XmlIgnore]
    public BaccaratCardPlaceInfo[] CardPlaces;

    public long DealID;

    private DateTime FireTime;

    public int PlayerValue;

    public bool PlayerPair;

    public bool BankerPair;

    public RoundType Round;

    public ShoeInfo Shoe;

    public float Timeout;

    [XmlIgnore] public BaccaratStatInfo Stat;

    public BaccaratTableInfo()
    {
    }

    /// <summary>
    /// Parses a table snapshot; card places are collected player first, then banker.
    /// </summary>
    public BaccaratTableInfo(XElement _Node) : base(GameID.BACCARAT, _Node)
    {
        DealID = _Node.GetLongAttr("DEAL_ID");
        Buyin = Category.Buyin;
        Places = _Node.GetIntAttr("PLACES");
        YourBuyIn = _Node.GetDoubleAttr("YOUR_BUYIN");
        Shoe = ShoeInfo.ParseShoe(_Node.SelectSingleElement("SHOE"));
        var xelement = _Node.SelectSingleElement("PLAYER_CARDS");
        var xelement2 = _Node.SelectSingleElement("BANKER_CARDS");
        if (xelement != null)
        {
            PlayerPair = xelement.GetIntAttr("PAIR") == 1;
            // A missing VALUE gives -1, marking a hand with no total yet, so it is not mistaken
            // for a zero total.
            PlayerValue = xelement.GetIntAttr("VALUE", -1);
        }
        if (xelement2 != null)
        {
            BankerPair = xelement2.GetIntAttr("PAIR") == 1;
            BankerValue = xelement2.GetIntAttr("VALUE", -1);
        }
        var list = new List<BaccaratCardPlaceInfo>();
        ParseCardPlaces(xelement, list);
        ParseCardPlaces(xelement2, list);
        CardPlaces = list.ToArray();
        var xelement3 = _Node.SelectSingleElement("ROUND");
        if (xelement3 != null)
        {
            Round = ParseRoundType(xelement3.GetStrAttr("TYPE"));
            // TIMEOUT and COUNTDOWN arrive in milliseconds; 2500 becomes 2.5 seconds.
            Timeout = xelement3.GetIntAttr("TIMEOUT") / 1000f;
            // Keeps an absolute fire time so Countdown goes on shrinking after parsing without any
            // further updates.
            FireTime = DateTime.Now.AddSeconds(xelement3.GetIntAttr("COUNTDOWN") / 1000f);
        }
        var xelement4 = _Node.SelectSingleElement("STATS");
        Stat = new BaccaratStatInfo(xelement4);
        ReservedPlaces = ReservedPlace.Parse(_Node.SelectElements("PLAYERS/PLAYER"));
        // Reserved place IDs are moved to the 0-based numbering, in the same way as D_PLACE.
        Array.ForEach(ReservedPlaces, delegate (ReservedPlace place)
        {
            place.PlaceID--;
        });
    }

    public float Countdown
    {
        get
        {
            // Clamped at zero once the fire time has passed.
            return Mathf.Max(0f, (float)(FireTime - DateTime.Now).TotalSeconds);
        }
    }

    public virtual BaccaratCategory Category
    {
        get
        {
            var baccaratCategory = (BaccaratCategory)DeskCategoriesGroup.Baccarat.GetCategoryByID(CategoryID);
            if (baccaratCategory == null)
            {
                baccaratCategory = new BaccaratCategory(CategoryID)
                {
                    Bets = new Bets(),
                    Chips = new long[5]
                };
            }
            return baccaratCategory;
        }
    }

    public override string BlindsToString()
    {
        return Category.BetsString();
    }

    private void ParseCardPlaces(XElement _Node, List<BaccaratCardPlaceInfo> _BaccaratCardPlaceInfos)
    {
        if (_Node == null)
        {
            return;
        }
        var array = BaccaratCardPlaceInfo.ParseAll(_Node.SelectElements("CARD_PLACE"));
        if (array == null || array.Length == 0)
        {
            return;
        }
        // The argument is never null at the constructor's calls; a list made here would not reach
        // the caller.
        if (_BaccaratCardPlaceInfos == null)
        {
            _BaccaratCardPlaceInfos = new List<BaccaratCardPlaceInfo>();
        }
        _BaccaratCardPlaceInfos.AddRange(array);
    }

    private RoundType ParseRoundType(string _RoundType)
    {
        // Only bets, results and decision are recognised, ignoring case; Deal, Shuffle and any
        // other text map to None.
        switch (_RoundType.ToLowerInvariant())
        {
            case "bets":
                return RoundType.Bets;
            case "results":
                return RoundType.Results;
            case "decision":
                return RoundType.Decision;
            default:
                return RoundType.None;
        }
    }

    [System.Xml.Serialization.XmlType("BaccaratRoundType")]
    public enum RoundType
    {
        None,
        Bets,
        Deal,
        Results,
        Decision,
        Shuffle
    }
}
