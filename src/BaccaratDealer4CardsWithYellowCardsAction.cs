/*
 * Deals four table cards, optionally with a yellow marker card placed before, between or after
 * them. Start fetches the cards, builds a list of Deal segments from the marker index and puts the
 * cards in place order. DealCards then runs the segments one at a time: each segment's finish
 * callback calls DealCards for the next one, and the action pops once the list is used up. Update
 * does nothing, so progress comes only from the dealer's callbacks. Stop reports completion once,
 * and Abort also resets the dealer.
 */
using Core;
using GameActions;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaccaratDealer4CardsWithYellowCardsAction : GameAction
{
    /// <summary>
    /// One segment of the deal. It is either a set of card indexes for the four-card motion with
    /// its TriggerNumber, or, with Yellow set, the marker card alone, in which case the Yellow-only
    /// constructor leaves Cards empty and TriggerNumber at 0.
    /// </summary>
    class Deal
    {
        public int[] Cards;
        public int TriggerNumber;
        public bool Yellow;

        public Deal(int[] _Cards, int _TriggerNumber, bool _Yellow = false)
        {
            Cards = _Cards;
            Yellow = _Yellow;
            TriggerNumber = _TriggerNumber;
        }

        public Deal(bool _Yellow)
        {
            Cards = new int[0];
            Yellow = _Yellow;
        }
    }

    /// <summary>
    /// These are the place values in the order cards are laid out in m_NewCards. A place with no
    /// matching card is logged and skipped, which shortens the array handed to the dealer.
    /// </summary>
    private static int[] CARD_PLACES_ORDER = { 0, 3, 1, 4 };

    private Baccarat m_Bcc;
    private BaccaratDealerAnimator.Place m_Place;
    private BaccaratCardPlaceInfo[] m_DealCardInfos;
    private BaccaratDealerCardHand m_CardHand;
    private Card m_YellowCard;
    private int m_YellowCardIndex;
    private Action m_OnFinish;
    private Action m_OnStart;
    private Action<Card> m_OnFinishDealCard;
    private bool m_Instant;
    private bool m_Finished = false;
    private List<Card> m_NewCards = new List<Card>();
    private Deal[] m_Deals;

    public BaccaratDealer4CardsWithYellowCardsAction(Baccarat _Bcc, BaccaratCardPlaceInfo[] _DealCardInfos, int _YellowCardIndex, BaccaratDealerCardHand _CardHand,
        Action _OnStart = null, Action _OnFinish = null, Action<Card> _OnFinishDealCard = null, bool _Instant = false)
    {
        m_Bcc = _Bcc;
        m_DealCardInfos = _DealCardInfos;
        m_YellowCardIndex = _YellowCardIndex;
        m_OnFinish = _OnFinish;
        m_OnStart = _OnStart;
        m_OnFinishDealCard = _OnFinishDealCard;
        m_Instant = _Instant;
        m_CardHand = _CardHand;
    }

    public override void Start()
    {
        var cards = new List<Card>();
        for (var i = 0; i < m_DealCardInfos.Length; ++i)
        {
            var dealCardInfo = m_DealCardInfos[i];
            var newCard = m_Bcc.DealerAnimator.FetchCard(dealCardInfo.CardInfo, dealCardInfo.Place, dealCardInfo.PlaceType);
            if (newCard == null)
            {
                continue;
            }
            cards.Add(newCard);
        }

        // The marker card is fetched only for indexes 0 to 4, the positions GetDeals can place it
        // at; otherwise m_YellowCard stays null.
        if (m_YellowCardIndex >= 0 && m_YellowCardIndex <= 4)
        {
            m_YellowCard = m_Bcc.DealerAnimator.FetchCard(new CardInfo(CardSuite.Yellow, CardValue.Yellow), 0, BaccaratCardPlaceInfo.CardOwner.YELLOW);
        }

        m_Deals = GetDeals(m_YellowCard);
        for (var i = 0; i < CARD_PLACES_ORDER.Length; ++i)
        {
            var card = cards.Find(c => m_CardHand.GetPlace(c) == CARD_PLACES_ORDER[i]);
            if (card == null)
            {
                Print.LogError("Failed to find card for place: " + CARD_PLACES_ORDER[i]);
                continue;
            }

            m_NewCards.Add(card);
        }

        DealCards(0);
    }

    public override void Stop()
    {
        if (!m_Finished && m_OnFinish != null)
        {
            m_OnFinish();
        }

        m_Finished = true;
    }

    public override void Update()
    {
    }

    public override void Abort()
    {
        Stop();
        m_Bcc.Dealer.Reset();
    }

    private void DealCards(int _Index)
    {
        if (m_Deals == null || _Index >= m_Deals.Length)
        {
            // Finished
            Pop();
            return;
        }

        var deal = m_Deals[_Index];
        // Each call gets its own startdeal, starting at -1 and set only by a four-card segment's
        // callbacks. In a Yellow segment it stays -1, so that segment's first callback shows the
        // shoe's yellow card only when the marker index is 0.
        int startdeal = -1;
        if (deal.Yellow)
            m_Bcc.Dealer.DealYellowCard(m_YellowCard, m_Instant, () => { if (startdeal + 1 == m_YellowCardIndex) { m_Bcc.TableSetup.BaccaratGameShoose.SetYellowCard(); } }, () => {
                m_Bcc.TableSetup.BaccaratGameShoose.SetBackSpriteCard();
                // In the finish callback DealCards runs for the next segment before the marker is
                // flagged ViewInHand. After the final segment, Pop has therefore already run when
                // the flag is set.
                m_Bcc.TableSetup.BaccaratGameShoose.ResetYellowCardNumber(); }, () =>{ _Index++; DealCards(_Index); if(m_YellowCard != null) { m_YellowCard.ViewInHand = true;} m_Bcc.TableSetup.BaccaratGameShoose.SetBackSpriteCard(); });
        else 
        // The four-card motion has no slot past the fourth card, so a marker at index 4 is left to
        // its own deal that follows; passed in, it would keep that motion from finishing.
        m_Bcc.Dealer.Deal4CardsStartFinish(m_NewCards.ToArray(), deal.Cards, m_YellowCard, m_YellowCardIndex < 4 ? m_YellowCardIndex : -1, deal.TriggerNumber, m_Instant, m_OnStart,
            () => { _Index++; DealCards(_Index); },
            (c, cardIndex) => {
                if (c != null)
                {
                    c.ViewInHand = true;

                }
                if (m_OnFinishDealCard != null)
                {
                    m_OnFinishDealCard(c);

                    
                }
                // The last callback stores the reported card index in startdeal, and this callback
                // repeats the same check against the stored value. With marker index 2, a stored
                // index of 1 gives 1 + 1 == 2, and the shoe switches to the yellow card.
                m_Bcc.TableSetup.BaccaratGameShoose.SetBackSpriteCard(); if (startdeal + 1 == m_YellowCardIndex) { m_Bcc.TableSetup.BaccaratGameShoose.SetYellowCard(); } },
            (c, cardIndex) => { m_Bcc.TableSetup.BaccaratGameShoose.SetBackSpriteCard(); startdeal = cardIndex; if (startdeal + 1 == m_YellowCardIndex) { m_Bcc.TableSetup.BaccaratGameShoose.SetYellowCard(); } });
    }

    /// <summary>
    /// Splits the deal around the marker. With marker index k from 1 to 3, the first k cards form
    /// one segment, the marker comes alone next, and the rest go last. Index 0 puts the marker
    /// first and index 4 puts it after all four. With no marker card, the four cards form a single
    /// segment.
    /// </summary>
    private Deal[] GetDeals(Card _YellowCard)
    {
        if (_YellowCard == null)
        {
            return new[] { new Deal(new[] { 0, 1, 2, 3 }, 1) };
        }

        if (m_YellowCardIndex == 0)
        {
            return new[] { new Deal(true), new Deal(new[] { 0, 1, 2, 3 }, 1) }; // XXXX
        }

        if (m_YellowCardIndex == 1)
        {
            // new int[1] holds the single index 0, so this first segment deals only the first
            // card.
            return new[] { new Deal(new int[1], 1), new Deal(true), new Deal(new[] { 1, 2, 3 }, 2) }; //  X - X X
        }

        if (m_YellowCardIndex == 2)
        {
            return new[] { new Deal(new[] { 0, 1 }, 2), new Deal(true), new Deal(new[] { 2, 3 }, 3) }; // XX - XX
        }

        if (m_YellowCardIndex == 3)
        {
            return new[] { new Deal(new[] { 0, 1, 2 }, 3), new Deal(true), new Deal(new[] { 3 }, 4) }; // XXX - X
        }

        if (m_YellowCardIndex == 4)
        {
            return new[] { new Deal(new[] { 0, 1, 2, 3 }, 1), new Deal(true) }; // XXXX
        }

        return new[] { new Deal(new[] { 0, 1, 2, 3 }, 1) };
    }
}
