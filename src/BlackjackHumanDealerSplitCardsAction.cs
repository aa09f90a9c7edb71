/*
 * Splits a pair into two hands. Start moves the seed hand's second card into the first hand and
 * its first card into the second hand, then reparents both cards under the new hands' card roots
 * and repositions those roots. It then clears the seed hand, hides its status and shows the two
 * new statuses. Finally it asks the dealer to animate the split and pops when the dealer calls
 * back. Abort resets the dealer.
 */
using System;
using UnityEngine;
using GameActions;

public class BlackjackHumanDealerSplitCardsAction : GameAction
{
    private BlackjackDealerAnimator.Hand m_SeedHand;
    private BlackjackDealerAnimator.Hand m_Hand1;
    private BlackjackDealerAnimator.Hand m_Hand2;
    private BlackjackDealer m_Dealer;

    public BlackjackHumanDealerSplitCardsAction(
        BlackjackDealerAnimator.Hand _SeedHand,
        BlackjackDealerAnimator.Hand _Hand1,
        BlackjackDealerAnimator.Hand _Hand2,
        BlackjackDealer _Dealer)
    {
        m_SeedHand = _SeedHand;
        m_Hand1 = _Hand1;
        m_Hand2 = _Hand2;
        m_Dealer = _Dealer;
    }

    public override void Start()
    {
        var cardInFirstHand = m_SeedHand.GetCard(1);
        var cardInSecondHand = m_SeedHand.GetCard(0);

        m_Hand1.AddCard(cardInFirstHand, 0);
        m_Hand2.AddCard(cardInSecondHand, 0);

        cardInFirstHand.transform.parent = m_Hand1.CardRoot;
        cardInSecondHand.transform.parent = m_Hand2.CardRoot;

        InitHandPos(m_Hand1);
        InitHandPos(m_Hand2);

        m_SeedHand.Reset(false);

        m_SeedHand.HandStatus.SetVisibility(false, false);
        m_Hand1.HandStatus.SetVisibility(true, false);
        m_Hand2.HandStatus.SetVisibility(true, false);

        m_Dealer.Split(m_SeedHand.HandDesc, m_Hand1.HandDesc, m_Hand2.HandDesc, m_Hand1.GetCard(0), m_Hand2.GetCard(0), () => { Pop(); });
    }

    public override void Stop()
    {
        
    }

    public override void Abort()
    {
        m_Dealer.Reset();
    }

    public override void Update()
    {
        
    }

    /// <summary>
    /// Gives the new hand's card root the same pose relative to the seed card root that the new
    /// hand's bottom point has relative to the seed bottom point. It does this by multiplying the
    /// seed root matrix by the bottom-to-bottom relative matrix.
    /// </summary>
    private void InitHandPos(BlackjackDealerAnimator.Hand _Hand)
    {
        var parentPointMatrix = m_SeedHand.BottomPoint.localToWorldMatrix;
        var childPointMatrix = _Hand.BottomPoint.localToWorldMatrix;
        var childInParent = parentPointMatrix.inverse * childPointMatrix;
        _Hand.CardRoot.FromMatrix4x4(m_SeedHand.CardRoot.localToWorldMatrix * childInParent);
    }
}
