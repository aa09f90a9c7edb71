/*
 * Deals one card. Start fetches it from the dealer animator and hands it to the dealer's DealB
 * motion, passing Pop as the finish callback so the action ends when the motion does. The per-card
 * callback is forwarded only when one was given. Stop runs m_OnFinish at most once, guarded by
 * m_Finished, and Abort also resets the dealer.
 */
using Core;
using GameActions;
using System;
using UnityEngine;

public class BaccaratDealerBDealAction : GameAction
{
    private Baccarat m_Bcc;
    private BaccaratCardPlaceInfo m_NewCardInfo;
    private Card m_NewCard;
    private Action m_OnStart;
    private Action m_OnFinish;
    private Action<Card> m_OnFinishDealCard;
    private bool m_Instant;
    private bool m_UpSide;
    private bool m_Finished = false;

    public BaccaratDealerBDealAction(Baccarat _Bcc, BaccaratCardPlaceInfo _NewCardInfo,
        Action _OnStart = null, Action _OnFinish = null, Action<Card> _OnFinishDealCard = null, bool _Instant = false)
    {
        m_Bcc = _Bcc;
        m_NewCardInfo = _NewCardInfo;
        m_OnStart = _OnStart;
        m_OnFinish = _OnFinish;
        m_OnFinishDealCard = _OnFinishDealCard;
        m_Instant = _Instant;
    }

    public override void Start()
    {
        m_NewCard = m_Bcc.DealerAnimator.FetchCard(m_NewCardInfo.CardInfo, m_NewCardInfo.Place, m_NewCardInfo.PlaceType);
        m_Bcc.Dealer.DealB(m_NewCard, m_Instant, m_OnStart, Pop, _Card =>
        {
            if (m_OnFinishDealCard != null)
            {
                m_OnFinishDealCard(_Card);
            }
        });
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
}
