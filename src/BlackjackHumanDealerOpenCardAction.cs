/*
 * Wraps one dealer card-opening animation as a game action. Start runs the optional start
 * callback, then asks the dealer to open the card and calls Pop from the dealer's completion
 * callback. Update does nothing, so progress depends only on that callback. Stop runs the finish
 * callback, and Abort resets the dealer.
 */
using System;
using UnityEngine;

public class BlackjackHumanDealerOpenCardAction : GameActions.GameAction
{
    private BlackjackDealer m_Dealer;
    private Card m_Card;
    private Card m_OpenedCard;
    private bool m_Instant;
    private Action m_OnStart;
    private Action m_OnFinish;

    public BlackjackHumanDealerOpenCardAction(Card _Card,  Card _OpenedCard,  BlackjackDealer _Dealer, bool _Instant, Action _OnFinish, Action _OnStart = null)
    {
        m_Dealer = _Dealer;
        m_Card = _Card;
        m_OpenedCard = _OpenedCard;
        m_Instant = _Instant;
        m_OnStart = _OnStart;
        m_OnFinish = _OnFinish;
    }

    public override void Start()
    {
        if (m_OnStart != null)
            m_OnStart();
        m_Dealer.OpenDealerCard(m_Card.Info, m_Card, m_OpenedCard, m_Instant, () => {Pop();});
    }

    public override void Stop()
    {
        if (m_OnFinish != null)
            m_OnFinish();
    }

    public override void Update()
    {

    }

    public override void Abort()
    {
        m_Dealer.Reset();
    }
}
