/*
 * Holds blackjack table state read from an XML node: seats, deal ID, shoe, dealer cards and hand
 * state, and the current round with its timing. The round countdown becomes an absolute fire time
 * during parsing, so Countdown can report the seconds left at any later moment. Category falls
 * back to a placeholder when the group has no category with this ID. Round, DealID and Shoe are
 * public fields that the round classes overwrite as a hand progresses.
 */
using System;
using System.Xml.Linq;
using UnityEngine;

public class BlackjackTableInfo : TableInfo
{
    public enum RoundType
    {
        None,
        Bets,
        Deal,
        Insurance,
        Decisions,
        CheckInsurance,
        Result
    };

    public RoundType Round  = RoundType.None;
    public long      DealID = 0;
    public float     Timeout;
    public BlackjackHandState DealerHandState = BlackjackHandState.PLAYING;
    private DateTime     FireTime;
    public CardInfo [] DealerCards;
    public ShoeInfo  Shoe;

    public BlackjackTableInfo()
    {

    }

    public BlackjackTableInfo(XElement _Node)
        : base(global::GameID.BLACKJACK, _Node)
    {
        Buyin       = Category.Buyin;
        Places      = _Node.GetIntAttr("PLACES");
        DealID      = _Node.GetLongAttr("DEAL_ID");
        YourBuyIn   = _Node.GetDoubleAttr("YOUR_BUYIN");
        Shoe        = ShoeInfo.ParseShoe(_Node.SelectSingleElement("SHOE"));
        DealerCards = CardInfo.ParseAll(_Node.SelectElements("DEALER/HAND/CARDS/CARD"));
        DealerHandState = Network.NetUtils.ParseHandState(_Node.SelectSingleElement("DEALER/HAND"));
        XElement roundNode = _Node.SelectSingleElement("ROUND");
        if (roundNode != null)
        {
            Round    = ParseRoundType(roundNode.GetStrAttr("TYPE"));
            // TIMEOUT and COUNTDOWN are in milliseconds; for example, 15000 becomes 15 seconds.
            Timeout  = roundNode.GetIntAttr("TIMEOUT") / 1000f;
            // Measured from the local clock at parse time.
            FireTime = DateTime.Now.AddSeconds(roundNode.GetIntAttr("COUNTDOWN") / 1000f);
        }
        
        ReservedPlaces = ReservedPlace.Parse(_Node.SelectElements("PLAYERS/PLAYER"));            
        // Every reserved place ID is decreased by one, so 3 becomes 2.
        Array.ForEach(ReservedPlaces, (_Place) => _Place.PlaceID--);
    }

    public float Countdown
    {
        // Clamped at zero, so a fire time already in the past gives 0.
        get { return Mathf.Max(0, (float)(FireTime - DateTime.Now).TotalSeconds); }
    }

    public BlackjackCategory Category
    {
        get
        {
            BlackjackCategory category = DeskCategoriesGroup.Blackjack.GetCategoryByID(CategoryID) as BlackjackCategory;
            if(category == null)
            {
                // A new placeholder with five zero chip values is built on each call, so callers
                // such as BlindsToString never get null.
                category = new BlackjackCategory(CategoryID)
                {
                    Chips = new long[5]
                 };
            }
            return category;
        }
    }

    public override string BlindsToString()
    {
        return Category.BetsString();
    }

    private static RoundType ParseRoundType( string _RoundType )
    {
        // Matching ignores case. Only these five names are recognized; any other string, including
        // "result", maps to None.
        switch ( _RoundType.ToLowerInvariant() )
        {
            case "bets":
                return RoundType.Bets;
            case "deal":
                return RoundType.Deal;
            case "insurance":
                return RoundType.Insurance;
            case "decisions":
                return RoundType.Decisions;
            case "check_insurance":
                return RoundType.CheckInsurance;
        }

        return RoundType.None;
    }
}
