/*
 * Starts the insurance phase. It marks the table as Insurance with the deal ID, hides the dealer's
 * score while the up card is viewed, and then sets insurance actions on each seated player's
 * hands. Each step is queued on the dealer animator in that order.
 */
using Network;
using System.Collections.Generic;

/// <summary>
/// Round that shows the dealer's up card and offers insurance to seated players' hands.
/// </summary>
public class BlackjackRoundInsurance : Round
{
    private BlackjackStateInsureEventArgs m_Args;
    private Blackjack                     m_Blackjack;

    public BlackjackRoundInsurance(BlackjackStateInsureEventArgs _Args, Blackjack _Blackjack)
        : base(_Args.DealID)
    {
        m_Args      = _Args;
        m_Blackjack = _Blackjack;
    }

    public override void Start()
    {
        (m_Blackjack.Session.Table as BlackjackTableInfo).Round  = BlackjackTableInfo.RoundType.Insurance;
        (m_Blackjack.Session.Table as BlackjackTableInfo).DealID = m_Args.DealID;

        // The dealer score is hidden and set to PLAYING before the card view, then shown again in
        // the later DealerWait.
        m_Blackjack.DealerAnimator.DealerWait(() =>
        {
            m_Blackjack.DealerAnimator.EnableScoresVisibilityForHands(new List<BlackjackDealerAnimator.HandDescriptor>() { m_Blackjack.DealerAnimator.DealerHandDesc() }, false);
            m_Blackjack.DealerAnimator.SetPoints(null, 0, BlackjackHandState.PLAYING, false, _Win: -1f);
        });

        m_Blackjack.DealerAnimator.ViewDealerCard(null, false, false);

        // Actions are set only after the dealer animation queue reaches this point, so buttons do
        // not appear before the card is shown.
        m_Blackjack.DealerAnimator.DealerWait(() =>
        {
            m_Blackjack.ResetActionsForAllPlayers();
            m_Blackjack.DealerAnimator.EnableScoresVisibilityForHands(new List<BlackjackDealerAnimator.HandDescriptor>() { m_Blackjack.DealerAnimator.DealerHandDesc() }, true);

            foreach (BlackjackPlayerInfo playerInfo in m_Args.Players)
            {
                PlayerBlackjack bjPlayer = m_Blackjack.GetPlayerByPlace<PlayerBlackjack>(playerInfo.Place);
                if (bjPlayer.InGame())
                {
                    foreach (BlackjackHandInfo hand in playerInfo.Hands)
                    {
                        // Unlike BlackjackRoundBets, which passes its countdown for both values,
                        // Timeout and Countdown come from separate fields here.
                        bjPlayer.SetActions(m_Args.DealID, hand.Number, hand.Actions, m_Args.Timeout, m_Args.Countdown);
                    }
                }
            }
        });
    }

    protected override void StopInternal()
    {
    }
}
