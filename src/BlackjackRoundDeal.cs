/*
 * Starts a new deal. It marks the table as Deal with the new deal ID and shoe, stacks each seated
 * player's bets as chips, and then deals cards one index at a time across all hands and the
 * dealer. Work goes through the dealer animator, so steps such as removing stack labels, setting
 * points and releasing held events run in callbacks after the matching animation. Game events may
 * be held back from the start until one chosen seat's second card is dealt. Balances and payouts
 * are handled last, after every deal step has been queued.
 */
using Network;
using UnityEngine;
using _Network = Network;

/// <summary>
/// Round that stacks bets and deals the opening cards to players and dealer.
/// </summary>
public class BlackjackRoundDeal : Round
{
    private BlackjackStateDealEventArgs m_Args;
    private Blackjack m_Blackjack;

    public BlackjackRoundDeal(BlackjackStateDealEventArgs _Args, Blackjack _Blackjack)
        : base(_Args.DealID)
    {
        m_Args      = _Args;
        m_Blackjack = _Blackjack;
    }

    public override void Start()
    {
        // Finds the highest seat holding a seated player with MuteAchiviementsOnDeal set; events
        // are held back until that player's second card is dealt.
        int lastPlayerPlaceID = -1;
        if (m_Args.Players != null)
        {
            foreach (PlayerInfo playerInfo in m_Args.Players)
            {
                PlayerBlackjack player = m_Blackjack.GetPlayerByPlace<PlayerBlackjack>((playerInfo as BlackjackPlayerInfo).Place);
                if (player.InGame() && player.MuteAchiviementsOnDeal && (playerInfo as BlackjackPlayerInfo).Place > lastPlayerPlaceID && player.InGame())
                {
                    lastPlayerPlaceID = (playerInfo as BlackjackPlayerInfo).Place;
                }
            }
        }
        
        // If no such player is found, nothing is held back, and no card callback releases events.
        if (lastPlayerPlaceID >= 0)
        {
            EventManager.Instance.StartDelayEvents(EventManager.GameEventTypes);
        }

        (m_Blackjack.Session.Table as BlackjackTableInfo).Round        = BlackjackTableInfo.RoundType.Deal;
        (m_Blackjack.Session.Table as BlackjackTableInfo).DealID       = m_Args.DealID;
        (m_Blackjack.Session.Table as BlackjackTableInfo).Shoe         = m_Args.Shoe;

        m_Blackjack.ResetActionsForAllPlayers();        

        m_Blackjack.DealerAnimator.WaitForChipAnimationsAreDone();
        // Stack value labels of seated players are removed after a 0.8 delay on the animator.
        m_Blackjack.DealerAnimator.Delay(.8f, false, () =>
        {
            foreach (BlackjackPlayerInfo playerInfo in m_Args.Players)
            {
                PlayerBlackjack player = m_Blackjack.GetPlayerByPlace<PlayerBlackjack>(playerInfo.Place);
                if (player.InGame())
                {
                    m_Blackjack.Miscellaneous.RemoveStackValue(player, false);
                }
            }
        });

        foreach (BlackjackPlayerInfo playerInfo in m_Args.Players)
        {
            PlayerBlackjack player = m_Blackjack.GetPlayerByPlace<PlayerBlackjack>(playerInfo.Place);
            if (player.InGame())
            {
                // Confirmation is cleared for each seated player, then one chip stack is queued
                // per hand number with that hand's bet.
                player.SetConfirm(false);
                foreach (BlackjackHandInfo hand in playerInfo.Hands)
                {
                    m_Blackjack.DealerAnimator.Stack(player, hand.Amount, null, null, false, hand.Number);
                }
            }
        }

        // This second wait comes after the stacks are queued, so PrepareToDeal and the cards
        // follow the chip animations.
        m_Blackjack.DealerAnimator.WaitForChipAnimationsAreDone();
        m_Blackjack.DealerAnimator.PrepareToDeal();

        // Deals in rounds: card index 0 to every hand then the dealer, then index 1, and so on,
        // while any hand or the dealer has another card. Points show after the second card (index
        // 1).
        bool nextBool = true;
        int handIndex = 0;
        while (nextBool)
        {
            nextBool = false;
            for (int i = 0; i < m_Args.Players.Length; i++)
            {
                PlayerBlackjack player = m_Blackjack.GetPlayerByPlace<PlayerBlackjack>((m_Args.Players[i] as BlackjackPlayerInfo).Place);
                if (player.InGame())
                {
                    BlackjackHandInfo[] playerHands = (m_Args.Players[i] as BlackjackPlayerInfo).Hands;
                    foreach (BlackjackHandInfo hand in playerHands)
                    {
                        // The hand state is read now for the deal callback, which uses it when
                        // setting points on the second card.
                        BlackjackHandState hState = hand.HandState;
                        if (hand.Cards.Length > handIndex)
                        {
                            bool showPoints = handIndex == 1;
                            // Only a seat equal to lastPlayerPlaceID ends the hold, and only on
                            // its index-1 card; if that seat has several hands, each of their
                            // second cards calls StopDelayEvents.
                            bool unmuteEvents = (lastPlayerPlaceID == player.PlaceIndex) && showPoints;
                            m_Blackjack.DealerAnimator.Deal(player, hand.Number, hand.Cards[handIndex], () =>
                            {
                                if (showPoints && player.InGame())
                                {
                                    m_Blackjack.DealerAnimator.SetPoints(player, hand.Number, hState, false, _Win: -1, _ShowAttentionStatus: true, _Jump: true);
                                }

                                if (unmuteEvents)
                                {
                                    EventManager.Instance.StopDelayEvents(EventManager.GameEventTypes);
                                }
                            });
                            // Example: a player hand of 2 cards and a dealer hand of 1. At index 0
                            // both get a card, and nextBool is true because 2 > 1. At index 1 only
                            // the player's card is dealt, with points, and the loop ends.
                            nextBool = nextBool || hand.Cards.Length > handIndex + 1;
                        }
                    }

                }
            }
            if (m_Args.Dealer.Length > handIndex)
            {
                // The dealer's points are set as PLAYING when its index-1 card lands, just as
                // player points are.
                bool showPoints = handIndex == 1;
                m_Blackjack.DealerAnimator.Deal(null, 0, m_Args.Dealer[handIndex], () =>
                {
                    if (showPoints)
                    {
                        m_Blackjack.DealerAnimator.SetPoints(null, 0, BlackjackHandState.PLAYING, false, _Win: -1f);
                    }
                });
                nextBool = nextBool || m_Args.Dealer.Length > handIndex + 1;
            }
            handIndex++;
        }

        // A deal with no card, presumably the closed dealer card, then the dealer's score is
        // refreshed.
        m_Blackjack.DealerAnimator.Deal(null, 0, null, () =>
        {
            m_Blackjack.DealerAnimator.SetPoints(null, 0, BlackjackHandState.PLAYING, false, _Win: -1f);
        });

        // Balances are copied for seated players only, and each of their hands passes through
        // CheckPayout with no callback once the deal is queued.
        foreach (BlackjackPlayerInfo playerInfo in m_Args.Players)
        {
            PlayerBlackjack player = m_Blackjack.GetPlayerByPlace<PlayerBlackjack>(playerInfo.Place);
            if (player.InGame())
            {
                player.Info.DAmount = playerInfo.DAmount;
                foreach (BlackjackHandInfo hand in playerInfo.Hands)
                {
                    player.CheckPayout(hand, false, null);
                }
            }
        }

    }

    protected override void StopInternal()
    {
    }
}
