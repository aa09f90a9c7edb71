/*
 * Shows a poker hand-ranking reference: sample five-card hands, one per combination, drawn as
 * cards by the base combination view and highlighted to follow the table. Creation stores the
 * table and builds the sample list, which depends on the table's party type. It passes a card
 * factory to the base view, subscribes to the table's combination updates and applies the current
 * highlight at once. Each update reruns the same highlight rule, and destruction unsubscribes from
 * the table.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPokerCardCombinations : UICardCombinations
{
    /// <summary>
    /// Table whose party type selects the samples and whose highlighted combination and game-end
    /// flag drive highlighting; when it is null no subscription is made.
    /// </summary>
    private PokerBase m_PokerTable;

    /// <summary>
    /// The table must be passed here because the sample list is computed from it during
    /// initialization.
    /// </summary>
    public static UIPokerCardCombinations Create(UINode _Group, string _ID, Rect _Rect, PokerBase _TablePoker)
    {
        UIPokerCardCombinations uiCardCombinations = UITools.CreateObject<UIPokerCardCombinations>(_Group, _ID);
        uiCardCombinations.Create(_Rect, _TablePoker);
        return uiCardCombinations;
    }

    private void Create(Rect _Rect, PokerBase _TablePoker)
    {
        this.m_PokerTable = _TablePoker;
        // The table is stored before this call because GetCardsCombinations reads it to decide
        // whether to add a five-of-a-kind sample.
        this.Create(_Rect, this.GetCardsCombinations(), new UICardCombination.CardFactoryMethod(this.CreateCard), 0.75f, 0f);

        if (this.m_PokerTable.IsNotNULL())
        {
            // Subscribing and then applying the table's current highlight keeps the view correct
            // both now and after every later update.
            this.m_PokerTable.CombinationUpdated += new System.Action(this.PokerTable_CombinationUpdated);
            this.CheckCondition(this.m_PokerTable.HighlightedCardCombination);
        }
    }

    private void PokerTable_CombinationUpdated()
    {
        this.CheckCondition(this.m_PokerTable.HighlightedCardCombination);
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        if (this.m_PokerTable.IsNotNULL())
        {
            // Removing a new delegate for the same method works because delegates compare equal by
            // target and method.
            this.m_PokerTable.CombinationUpdated -= new System.Action(this.PokerTable_CombinationUpdated);
        }
    }

    /// <summary>
    /// None reverts. Once the game has ended, any other combination is highlighted, High Card
    /// included. During play, High Card reverts. Example: a High Card hand mid-round shows no
    /// highlight, while the same hand at game end highlights the High Card sample.
    /// </summary>
    private void CheckCondition(CardCombination _Combination)
    {
        if (_Combination == CardCombination.None)
        {
            this.RevertToNormalState();
        }
        else if (this.m_PokerTable.GameEndedPhase)
        {
            this.HighlightCombination(_Combination);
        }
        else if (_Combination != CardCombination.None && _Combination != CardCombination.HighCard)
        {
            this.HighlightCombination(_Combination);
        }
        else
        {
            this.RevertToNormalState();
        }
    }

    /// <summary>
    /// Card factory passed to the base view; it gets a group, a rect and card data and returns the
    /// created card.
    /// </summary>
    private ICombinationCard CreateCard(UINode _Group, Rect _Rect, CardInfo _CardInfo)
    {
        // The new rect takes the source rect's center as its x and y, keeping width and height.
        Rect rect = new Rect(_Rect.center.x, _Rect.center.y, _Rect.width, _Rect.height);
        UIPokerCard uiCard = UIPokerCard.Create(_Group, rect);

        uiCard.SetCard(_CardInfo);

        // Prepares the card's GameObject for iTween animations before it goes back to the base
        // view.
        iTween.Init(uiCard.gameObject);

        return uiCard;
    }

    /// <summary>
    /// Returns the sample hands, strongest first, from five of a kind (only for some party types)
    /// down to high card. Each entry pairs a combination, five cards, the indices of the cards that
    /// form it and a text key. With a null table the five-of-a-kind sample is skipped and the nine
    /// standard samples are still returned.
    /// </summary>
    private List<CardCombinationInfo> GetCardsCombinations()
    {
        List<CardCombinationInfo> list = new List<CardCombinationInfo>();

        if (this.m_PokerTable.IsNotNULL())
        {
            // TenToAce, PocketPair and Pair tables get the same five-jack sample, and Joker tables
            // get four jacks plus a joker. The party type can match only one of these checks, so
            // at most one five-of-a-kind entry is added.
            if (this.m_PokerTable.PartyType == PokerPartyType.TenToAce || this.m_PokerTable.PartyType == PokerPartyType.PocketPair)
            {
                list.Add(new CardCombinationInfo(CardCombination.FiveOfKind, new List<CardInfo>()
                {
                    new CardInfo(CardSuite.Hearts, CardValue.Jack),
                    new CardInfo(CardSuite.Diamonds, CardValue.Jack),
                    new CardInfo(CardSuite.Clubs, CardValue.Jack),
                    new CardInfo(CardSuite.Spades, CardValue.Jack),
                    new CardInfo(CardSuite.Hearts, CardValue.Jack)
                }, new List<int>() { 0, 1, 2, 3, 4 }, "POKER_PLAYER_FIVE_OF_KIND"));
            }

            if (this.m_PokerTable.PartyType == PokerPartyType.Joker)
            {

                // The fifth card here is a joker, so the sample shows four jacks completed by the
                // joker.
                list.Add(new CardCombinationInfo(CardCombination.FiveOfKind, new List<CardInfo>()
                {
                    new CardInfo(CardSuite.Hearts, CardValue.Jack),
                    new CardInfo(CardSuite.Diamonds, CardValue.Jack),
                    new CardInfo(CardSuite.Clubs, CardValue.Jack),
                    new CardInfo(CardSuite.Spades, CardValue.Jack),
                    new CardInfo(CardSuite.Joker, CardValue.Joker)
                }, new List<int>() { 0, 1, 2, 3, 4 }, "POKER_PLAYER_FIVE_OF_KIND"));
            }

            if (this.m_PokerTable.PartyType == PokerPartyType.Pair)
            {
                list.Add(new CardCombinationInfo(CardCombination.FiveOfKind, new List<CardInfo>()
                {
                    new CardInfo(CardSuite.Hearts, CardValue.Jack),
                    new CardInfo(CardSuite.Diamonds, CardValue.Jack),
                    new CardInfo(CardSuite.Clubs, CardValue.Jack),
                    new CardInfo(CardSuite.Spades, CardValue.Jack),
                    new CardInfo(CardSuite.Hearts, CardValue.Jack)
                }, new List<int>() { 0, 1, 2, 3, 4 }, "POKER_PLAYER_FIVE_OF_KIND"));
            }
        }

        list.Add(new CardCombinationInfo(CardCombination.StraightFlush, new List<CardInfo>()
        {
            new CardInfo(CardSuite.Clubs, CardValue.Nine),
            new CardInfo(CardSuite.Clubs, CardValue.Eight),
            new CardInfo(CardSuite.Clubs, CardValue.Seven),
            new CardInfo(CardSuite.Clubs, CardValue.Six),
            new CardInfo(CardSuite.Clubs, CardValue.Five)
        }, new List<int>() { 0, 1, 2, 3, 4 }, "POKER_PLAYER_STRAIGHT_FLUSH"));

        // The index list marks only the cards that make the combination: 0 to 3 are the four
        // sevens, and index 4, the three, is left out.
        list.Add(new CardCombinationInfo(CardCombination.FourOfKind, new List<CardInfo>()
        {
            new CardInfo(CardSuite.Hearts, CardValue.Seven),
            new CardInfo(CardSuite.Diamonds, CardValue.Seven),
            new CardInfo(CardSuite.Clubs, CardValue.Seven),
            new CardInfo(CardSuite.Spades, CardValue.Seven),
            new CardInfo(CardSuite.Hearts, CardValue.Three)
        }, new List<int>() { 0, 1, 2, 3 }, "POKER_PLAYER_FOUR_OF_KIND"));

        list.Add(new CardCombinationInfo(CardCombination.FullHouse, new List<CardInfo>()
        {
            new CardInfo(CardSuite.Hearts, CardValue.Jack),
            new CardInfo(CardSuite.Diamonds, CardValue.Jack),
            new CardInfo(CardSuite.Clubs, CardValue.Jack),
            new CardInfo(CardSuite.Spades, CardValue.Five),
            new CardInfo(CardSuite.Hearts, CardValue.Five)
        }, new List<int>() { 0, 1, 2, 3, 4 }, "POKER_PLAYER_FULL_HOUSE"));

        list.Add(new CardCombinationInfo(CardCombination.Flush, new List<CardInfo>()
        {
            new CardInfo(CardSuite.Spades, CardValue.Jack),
            new CardInfo(CardSuite.Spades, CardValue.Ten),
            new CardInfo(CardSuite.Spades, CardValue.Eight),
            new CardInfo(CardSuite.Spades, CardValue.Four),
            new CardInfo(CardSuite.Spades, CardValue.Two)
        }, new List<int>() { 0, 1, 2, 3, 4 }, "POKER_PLAYER_FLUSH"));

        // Five down to ace, with the ace counting low, so all five indices are part of the
        // straight.
        list.Add(new CardCombinationInfo(CardCombination.Straight, new List<CardInfo>()
        {
            new CardInfo(CardSuite.Diamonds, CardValue.Five),
            new CardInfo(CardSuite.Clubs, CardValue.Four),
            new CardInfo(CardSuite.Spades, CardValue.Three),
            new CardInfo(CardSuite.Hearts, CardValue.Two),
            new CardInfo(CardSuite.Spades, CardValue.Ace)
        }, new List<int>() { 0, 1, 2, 3, 4 }, "POKER_PLAYER_STRAIGHT"));

        // Indices 0 to 2 are the three eights; the five and the three stay outside the
        // combination.
        list.Add(new CardCombinationInfo(CardCombination.ThreeOfKind, new List<CardInfo>()
        {
            new CardInfo(CardSuite.Hearts, CardValue.Eight),
            new CardInfo(CardSuite.Diamonds, CardValue.Eight),
            new CardInfo(CardSuite.Clubs, CardValue.Eight),
            new CardInfo(CardSuite.Spades, CardValue.Five),
            new CardInfo(CardSuite.Clubs, CardValue.Three)
        }, new List<int>() { 0, 1, 2 }, "POKER_PLAYER_THREE_OF_KIND"));

        list.Add(new CardCombinationInfo(CardCombination.TwoPairs, new List<CardInfo>()
        {
            new CardInfo(CardSuite.Hearts, CardValue.Nine),
            new CardInfo(CardSuite.Diamonds, CardValue.Nine),
            new CardInfo(CardSuite.Clubs, CardValue.Eight),
            new CardInfo(CardSuite.Spades, CardValue.Eight),
            new CardInfo(CardSuite.Clubs, CardValue.Three)
        }, new List<int>() { 0, 1, 2, 3 }, "POKER_PLAYER_TWO_PAIRS"));

        // Only indices 0 and 1, the two nines, belong to the pair.
        list.Add(new CardCombinationInfo(CardCombination.Pair, new List<CardInfo>()
        {
            new CardInfo(CardSuite.Hearts, CardValue.Nine),
            new CardInfo(CardSuite.Diamonds, CardValue.Nine),
            new CardInfo(CardSuite.Clubs, CardValue.Six),
            new CardInfo(CardSuite.Spades, CardValue.Four),
            new CardInfo(CardSuite.Clubs, CardValue.Two)
        }, new List<int>() { 0, 1 }, "POKER_PLAYER_PAIR"));

        // Only index 0, the king, forms the high card.
        list.Add(new CardCombinationInfo(CardCombination.HighCard, new List<CardInfo>()
        {
            new CardInfo(CardSuite.Hearts, CardValue.King),
            new CardInfo(CardSuite.Diamonds, CardValue.Nine),
            new CardInfo(CardSuite.Clubs, CardValue.Eight),
            new CardInfo(CardSuite.Spades, CardValue.Five),
            new CardInfo(CardSuite.Diamonds, CardValue.Four)
        }, new List<int>() { 0 }, "POKER_PLAYER_HIGH_CARD"));

        return list;
    }
}
