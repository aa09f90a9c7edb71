/*
 * Parses the baccarat table state sent as XML: deal id, seat count, shoe, each side's card value,
 * pair flag and card places, the current round with its timeout and countdown, stats and reserved
 * places. The countdown is turned into an absolute FireTime when parsing, so Countdown reports
 * seconds left as the wall clock advances. The category is looked up by ID on every access and has
 * a fallback for unknown IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using UnityEngine;

public class BaccaratTableInfo : TableInfo
{
    /// <summary>
    /// Keeps its default of 0 when BANKER_CARDS is absent; when the node is present, -1 is passed
    /// as the fallback for a missing VALUE.
    /// </summary>
    public int BankerValue;

    [System.Xml.Serialization.XmlIgnore]
    public BaccaratCardPlaceInfo[] CardPlaces;

    public long DealID;

    /// <summary>
    /// Local time at which the round countdown ends; without a ROUND node it keeps its default,
    /// which makes Countdown 0.
    /// </summary>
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

    public BaccaratTableInfo(XElement _Node) : base(GameID.BACCARAT, _Node)
    {
        DealID = _Node.GetLongAttr("DEAL_ID");
        // Taken from the category rather than the XML, which requires CategoryID to be set by the
        // base constructor first.
        Buyin = Category.Buyin;
        Places = _Node.GetIntAttr("PLACES");
        YourBuyIn = _Node.GetDoubleAttr("YOUR_BUYIN");
        Shoe = ShoeInfo.ParseShoe(_Node.SelectSingleElement("SHOE"));
        var playerCardsNode = _Node.SelectSingleElement("PLAYER_CARDS");
        var bankerCardsNode = _Node.SelectSingleElement("BANKER_CARDS");
        if (playerCardsNode != null)
        {
            // Only a PAIR value of 1 counts as a pair.
            PlayerPair = playerCardsNode.GetIntAttr("PAIR") == 1;
            PlayerValue = playerCardsNode.GetIntAttr("VALUE", -1);
        }
        if (bankerCardsNode != null)
        {
            BankerPair = bankerCardsNode.GetIntAttr("PAIR") == 1;
            BankerValue = bankerCardsNode.GetIntAttr("VALUE", -1);
        }
        // Player places are added before banker places, both into one array.
        var cardPlaces = new List<BaccaratCardPlaceInfo>();
        ParseCardPlaces(playerCardsNode, cardPlaces);
        ParseCardPlaces(bankerCardsNode, cardPlaces);
        CardPlaces = cardPlaces.ToArray();
        var roundNode = _Node.SelectSingleElement("ROUND");
        if (roundNode != null)
        {
            Round = ParseRoundType(roundNode.GetStrAttr("TYPE"));
            // TIMEOUT and COUNTDOWN are in milliseconds; 15000 becomes 15 seconds.
            Timeout = roundNode.GetIntAttr("TIMEOUT") / 1000f;
            FireTime = DateTime.Now.AddSeconds(roundNode.GetIntAttr("COUNTDOWN") / 1000f);
        }
        var statsNode = _Node.SelectSingleElement("STATS");
        Stat = new BaccaratStatInfo(statsNode);
        ReservedPlaces = ReservedPlace.Parse(_Node.SelectElements("PLAYERS/PLAYER"));
        // Reserved place IDs are shifted from one-based to zero-based, the same shift applied to
        // D_PLACE for players.
        Array.ForEach(ReservedPlaces, delegate (ReservedPlace place)
        {
            place.PlaceID--;
        });
    }

    public float Countdown
    {
        get
        {
            // Clamped at zero once FireTime has passed; 2.5 seconds after a 2-second countdown
            // gives 0, not -0.5.
            return Mathf.Max(0f, (float)(FireTime - DateTime.Now).TotalSeconds);
        }
    }

    public virtual BaccaratCategory Category
    {
        get
        {
            // An unknown ID gives a fallback category with empty bets and five chip values; it is
            // built anew on each access and not stored.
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
        // A node with no CARD_PLACE children adds nothing to the list.
        var parsedPlaces = BaccaratCardPlaceInfo.ParseAll(_Node.SelectElements("CARD_PLACE"));
        if (parsedPlaces == null || parsedPlaces.Length == 0)
        {
            return;
        }
        if (_BaccaratCardPlaceInfos == null)
        {
            _BaccaratCardPlaceInfos = new List<BaccaratCardPlaceInfo>();
        }
        _BaccaratCardPlaceInfos.AddRange(parsedPlaces);
    }

    private RoundType ParseRoundType(string _RoundType)
    {
        // Matching ignores case; any unmatched value gives None, and this parser never produces
        // Deal or Shuffle.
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
