/*
 * Drives the turn-cards clip for up to seven cards: the right hand moves to the closed-card
 * position, the clip plays, and its per-card take and place signals are relayed as CardTaked and
 * CardPlaced with the card index. After the take of index 6 the right hand moves to the
 * opened-card position, and after the last visible card is placed the hand fades out. StopImpl
 * raises the take and place events for every index still pending up to 6.
 */
using System;

using UnityEngine;

public class HandTurnCardsAction : HandAction {
    private const float FLY_TIME = 0.09f;
    private const float FADE_TIME = 0.1f;
    private const int ANIMATION_CARDS_COUNT = 7;
    private const int ANIMATION_CARDS_MAX_INDEX = ANIMATION_CARDS_COUNT - 1;

    private readonly int m_VisibleCardCount;
    private readonly Vector3 m_RightClosedCardPosition;
    private readonly Vector3 m_LeftOpenedCardPosition;
    
    /// <summary>
    /// Last indices reported by the clip, -1 before any; StopImpl continues from them.
    /// </summary>
    private int m_PlacedCardIndex = -1;
    private int m_ClosedCardIndex = -1;

    public HandTurnCardsAction(PlayerHands.PlayerHandsCore _Hands,int _CardCount,
        Vector3 _RightClosedCardPosition, Vector3 _LeftOpenedCardPosition) :
        base(_Hands)
    {       
        // A larger count is logged and clamped, so 9 cards become 7.
        if (_CardCount > ANIMATION_CARDS_COUNT)
        {
            Print.LogError(string.Format("Max card count in TurnCards animation is {0}", ANIMATION_CARDS_COUNT));
            m_VisibleCardCount = ANIMATION_CARDS_COUNT;
        }
        else
        {
            m_VisibleCardCount = _CardCount;
        }

        m_RightClosedCardPosition = _RightClosedCardPosition;                
        m_LeftOpenedCardPosition = _LeftOpenedCardPosition;        
        
        FadeInTime = FADE_TIME;
        FadeOutTime = FADE_TIME;
    }

    public event Action<int> CardTaked;

    public event Action<int> CardPlaced;

    public void LinkCard(Card _Card, int _Index)
    {        
        // The index check comes before the null check, so a bad index throws even with no card; a
        // null card with a valid index is ignored.
        if (_Index < 0 || _Index > 6)
            throw new ArgumentOutOfRangeException("_Index");

        if (_Card == null)
            return;
        
        Hands.LinkCard(_Card, _Index);
    }

    public void PlaceCard(Card _Card, int _Index)
    {        
        if (_Index < 0 || _Index > 6)
            throw new ArgumentOutOfRangeException("_Index");

        if (_Card == null)
            return;
        
        // Clears the slot before placing the card.
        Hands.LinkCard(null, _Index);
        _Card.Place();
    }

    protected override void Subscribe()
    {
        Hands.OnTakeCard += OnTakeCard;
        Hands.OnPlaceCard += OnPlaceCard;
        Hands.OnFinished += OnAnimationFinished;
    }

    protected override void StartImpl()
    {        
        Hands.MoveRightHandTo(m_RightClosedCardPosition, FLY_TIME);
        Hands.PlayTurnCards();    
        FadeShow();        
    }

    protected override void Unsubscribe()
    {
        Hands.OnTakeCard -= OnTakeCard;
        Hands.OnPlaceCard -= OnPlaceCard;
        Hands.OnFinished -= OnAnimationFinished;
    }

    protected override void StopImpl()
    {        
        // Stopped after take 2 and place 1, this raises CardTaked for 3 to 6 and CardPlaced for 2
        // to 6.
        while (m_ClosedCardIndex < ANIMATION_CARDS_MAX_INDEX)
            InvokeCardTaked(++m_ClosedCardIndex);
        while (m_PlacedCardIndex < ANIMATION_CARDS_MAX_INDEX)
            InvokeCardPlaced(++m_PlacedCardIndex);        
    }

    private void InvokeCardTaked(int _Index)
    {
        if (CardTaked != null)
            CardTaked(_Index);
    }

    private void InvokeCardPlaced(int _Index)
    {
        if (CardPlaced != null)
            CardPlaced(_Index);
    }

    private void OnTakeCard(int _Index)
    {
        m_ClosedCardIndex = _Index;
        InvokeCardTaked(_Index);        
        if (_Index == ANIMATION_CARDS_MAX_INDEX)
            Hands.MoveRightHandTo(m_LeftOpenedCardPosition, FLY_TIME);        
    }

    private void OnPlaceCard(int _Index)
    {
        m_PlacedCardIndex = _Index;
        InvokeCardPlaced(_Index);
        // Fades after the last visible card, index 4 for five cards.
        if (_Index == m_VisibleCardCount - 1)
            FadeHide();
    }
    
    private void OnAnimationFinished()
    {
        Stop();
    }
}
