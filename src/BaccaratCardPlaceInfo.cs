/*
 * Turns CARD_DEAL XML elements into baccarat card placements. ParseAll builds one instance per
 * element through the XML constructor, which reads the flip state, place index, card and partial
 * sum. The place index then decides the owning side and whether the card is a third card.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Linq;


public class BaccaratCardPlaceInfo
{
    public enum CardOwner { BANK, PLAYER, YELLOW, NONE }

    public BaccaratCardPlaceInfo()
    {

    }

    public BaccaratCardPlaceInfo(XElement _DealCardInfo)
    {
        // A missing element is an error rather than an empty placement, so ParseAll also throws if
        // its sequence holds a null.
        if (_DealCardInfo == null)
        {
            throw new Exception("Error in XML-response format: CARD_DEAL not found");
        }

        this.Flipped = _DealCardInfo.GetBoolAttr("FLIPPED", true);
        this.Place = _DealCardInfo.GetIntAttr("PLACE", 0);
        this.CardInfo = CardInfo.Parse(_DealCardInfo.SelectSingleElement("CARD"));

        this.Score = _DealCardInfo.GetIntAttr("PARTIAL_SUM", 0);
        
    }

    public bool Flipped { get; private set; }
    public int Place { get; set; }
    public CardInfo CardInfo { get; set; }
    public int Score { get; set; }

    public CardOwner PlaceType
    {
        get
        {
            // Places 0 to 2 belong to the player and 3 to 5 to the bank; for example, Place 4
            // gives BANK and 7 gives NONE.
            if (this.Place < 3)
                return CardOwner.PLAYER;
            if (this.Place < 6)
                return CardOwner.BANK;

            return CardOwner.NONE;
        }
    }

    public static BaccaratCardPlaceInfo[] ParseAll(IEnumerable<XElement> _DealCardsNodes)
    {
        if (_DealCardsNodes == null || !_DealCardsNodes.Any())
        {
            return new BaccaratCardPlaceInfo[0];
        }

        var result = new List<BaccaratCardPlaceInfo>();
        foreach (var _DealCardElement in _DealCardsNodes)
        {
            result.Add(new BaccaratCardPlaceInfo(_DealCardElement));
        }

        return result.ToArray();
    }

    /// <summary>
    /// checks if this BaccaratCardPlaceInfo is from the third card of a deal
    /// </summary>
    public bool IsThirdCard()
    {
        // True for the last slot of each group of three, so places 2 and 5 return true.
        return this.Place % 3 == 2;
    }
}
