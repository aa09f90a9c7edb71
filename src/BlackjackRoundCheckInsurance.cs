/*
 * Reveals the dealer's hole card once insurance ends and settles insurance bets. Start marks the
 * table as CheckInsurance, holds game events back, copies each player's balance and notes whether
 * any hand carries an insurance bet. It then queues the dealer card view. On dealer blackjack the
 * hole card is opened and a blackjack score is shown; otherwise the dealer's score stays PLAYING.
 * Either way the held events are released, CheckPayouts passes each seated hand to CheckInsurance,
 * and the round stops itself through a later DealerWait.
 */
using Network;
using UnityEngine;
using _Network = Network;
/// <summary>
/// Round in which the dealer checks the hole card after insurance and insurance bets are settled.
/// </summary>
public class BlackjackRoundCheckInsurance : Round
{
    private BlackjackStateCheckEventArgs m_Args;
    private Blackjack m_Blackjack;
    /// <summary>
    /// Set in Start when any hand has an insurance bet; StopInternal reads it to decide whether to
    /// wait for a decision.
    /// </summary>
    private bool m_ShouldHavePayouts;


    public BlackjackRoundCheckInsurance(BlackjackStateCheckEventArgs _Args, Blackjack _Blackjack)
        : base(_Args.DealID)
    {
        m_Args      = _Args;
        m_Blackjack = _Blackjack;
    }

    public override void Start()
    {
        // Game events are held from here until the dealer card step; both branches of the
        // ViewDealerCard callback release them.
        EventManager.Instance.StartDelayEvents(EventManager.GameEventTypes);
        (m_Blackjack.Session.Table as BlackjackTableInfo).Round  = BlackjackTableInfo.RoundType.CheckInsurance;
        (m_Blackjack.Session.Table as BlackjackTableInfo).DealID = m_Args.DealID;

        m_Blackjack.ResetActionsForAllPlayers();
        m_Blackjack.Miscellaneous.RemoveInsuranceBalloon();
        m_Blackjack.DealerAnimator.WaitForChipAnimationsAreDone();
        // Balances are copied for every place that resolves to a player, whether seated or not,
        // before any card animation is queued.
        foreach (BlackjackPlayerInfo playerInfo in m_Args.Players)
        {
            PlayerBlackjack bjPlayer = m_Blackjack.GetPlayerByPlace<PlayerBlackjack>(playerInfo.Place);
            if (bjPlayer != null)
            {
                bjPlayer.Info.DAmount = playerInfo.DAmount;
            }
        }
        // Payouts are expected if any hand has an insurance bet; the loops stop at the first one
        // found.
        foreach (BlackjackPlayerInfo playerInfo in m_Args.Players)
        {
            foreach (BlackjackHandInfo hand in playerInfo.Hands)
            {
                if (hand.Insurance > 0)
                {
                    m_ShouldHavePayouts = true;
                }

                if (m_ShouldHavePayouts)
                {
                    break;
                }
            }

            if (m_ShouldHavePayouts)
            {
                break;
            }
        }

        m_Blackjack.DealerAnimator.ViewDealerCard(() =>
        {
            // On dealer blackjack the closed card is set to the non-ace card before it is turned,
            // then a blackjack score is shown.
            if (m_Args.Blackjack)
            {
                if (m_Args.Blackjack)
                {
                    // SetClosedDealerCard is called for each non-ace card in turn, so with more
                    // than one, the closed card ends up set to the last of them.
                    foreach (CardInfo card in m_Args.DealerCards)
                    {
                        if (card.Value != CardValue.Ace)
                        {
                            m_Blackjack.DealerAnimator.SetClosedDealerCard(card);
                        }
                    }
                }
                m_Blackjack.DealerAnimator.OpenDealerCard(() =>
                {
                    // In the blackjack branch, held events are released inside the open callback,
                    // after the hole card has been turned.
                    EventManager.Instance.StopDelayEvents(EventManager.GameEventTypes);
                    m_Blackjack.DealerAnimator.WaitForDecision();
                    m_Blackjack.DealerAnimator.DealerWait(() =>
                    {
                        m_Blackjack.DealerAnimator.SetPoints(null, 0, BlackjackHandState.BJ, false, _Win: -1f, _ShowAttentionStatus: true, _Jump: true);
                        CheckPayouts();
                        // Stop is queued behind the score and insurance steps, so the round ends
                        // only after they have run.
                        m_Blackjack.DealerAnimator.DealerWait(Stop);
                    });
                });
            }
            else
            {
                // Without a dealer blackjack the hole card is not opened, and the dealer score is
                // set to PLAYING.
                m_Blackjack.DealerAnimator.DealerWait(() =>
                {
                    EventManager.Instance.StopDelayEvents(EventManager.GameEventTypes);
                    m_Blackjack.DealerAnimator.SetPoints(null, 0, BlackjackHandState.PLAYING, false, _Win: -1f, _ShowAttentionStatus: false, _Jump: true);
                    CheckPayouts();
                    m_Blackjack.DealerAnimator.DealerWait(Stop);
                });
            }
        }, false, true);

        // This is called from Start itself, not from the ViewDealerCard callback, and each hand
        // goes to CheckPayout with no callback.
        foreach (BlackjackPlayerInfo playerInfo in m_Args.Players)
        {
            PlayerBlackjack bjPlayer = m_Blackjack.GetPlayerByPlace<PlayerBlackjack>(playerInfo.Place);
            if (bjPlayer != null)
            {
                foreach (BlackjackHandInfo hand in playerInfo.Hands)
                {
                    bjPlayer.CheckPayout(hand, false, null);
                }
            }
        }
    }

    private void CheckPayouts()
    {
        foreach (BlackjackPlayerInfo playerInfo in m_Args.Players)
        {
            PlayerBlackjack bjPlayer = m_Blackjack.GetPlayerByPlace<PlayerBlackjack>(playerInfo.Place);
            // Unlike the loops in Start, only seated players are checked here, and a player whose
            // Hands is null is skipped.
            if (!bjPlayer.InGame() || playerInfo.Hands == null)
                continue;
            foreach (BlackjackHandInfo hand in playerInfo.Hands)
            {
                bjPlayer.CheckInsurance(hand, null);
            }
        }
    }

    /// <summary>
    /// Hand scores hidden during insurance are shown again.
    /// </summary>
    protected override void StopInternal()
    {
        if (m_Blackjack.Closing)
            return;
        m_Blackjack.DealerAnimator.DealerWait(() =>
        {
            m_Blackjack.DealerAnimator.EnableScoresVisibilityForHands(null, true);
        });
        if (m_ShouldHavePayouts)
        {
            m_Blackjack.DealerAnimator.WaitForDecision();
        }
    }
}
