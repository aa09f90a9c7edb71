/*
 * Wraps the dealer's view-card animation as a game action. Start asks the dealer to view its card,
 * either instantly or animated, and pops when the dealer calls back. Stop runs the finish
 * callback, and Abort resets the dealer.
 */
using UnityEngine;
using System;

public class BlackjackHumanDealerViewCardAction : GameActions.GameAction
{
    private BlackjackDealer m_Dealer;
    private bool m_Instant;
    private Action m_OnFinish;

    public BlackjackHumanDealerViewCardAction(BlackjackDealer _Dealer, bool _Instant, Action _OnFinish)
    {
        m_Dealer = _Dealer;
        m_Instant = _Instant;
        m_OnFinish = _OnFinish;
    }

    public override void Start()
    {
        m_Dealer.ViewDealerCard(m_Instant, () => { Pop(); });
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
