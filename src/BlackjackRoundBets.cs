/*
 * Ends a blackjack hand on the client and opens the next betting phase. Start subscribes to join,
 * leave and bets events. With no result supplied it goes straight to Bets. Otherwise it deals the
 * dealer's missing cards, posts a chat line and calls Payout. Payout raises m_PayoutInProgess, and
 * Update then checks on each call until no in-game player has a payout pending; it then clears the
 * table and calls Bets. Bets events that arrive before the table round becomes Bets are held in
 * m_ModifiedArgs for Bets to use. StopInternal unsubscribes and, unless the round reached Bets,
 * resets the players and the table.
 */
using Network;
using System.Collections.Generic;
using UnityEngine;

public class BlackjackRoundBets : Round
{
    /// <summary>
    /// The bets state this round started with. The join and leave handlers replace its Players
    /// array, so Update and Bets see the current seating.
    /// </summary>
    private readonly BlackjackStateBetsEventArgs m_Args;
    private BlackjackStateBetsEventArgs          m_ModifiedArgs; //If the current round is Payout we can't handle this event right away so we remember it here and apply it when Payout finishes.
    private readonly Blackjack                   m_Blackjack;
    /// <summary>
    /// Null when the round starts without a result; Start then skips the dealer reveal and payout.
    /// </summary>
    private readonly BlackjackStateResultEventArgs m_Result;
    /// <summary>
    /// Raised by Payout and lowered by Update, Payout or Bets. Update checks pending payouts only
    /// while it is true.
    /// </summary>
    private bool m_PayoutInProgess;

    public BlackjackRoundBets(BlackjackStateBetsEventArgs _Args, BlackjackStateResultEventArgs _Result, Blackjack _Blackjack)
        : base(_Args.DealID)
    {
        m_Args       = _Args;
        m_Blackjack  = _Blackjack;
        m_Result = _Result;
    }

    public override void Update()
    {
        if (m_PayoutInProgess)
        {
            bool needBreak = false;
            foreach (PlayerInfo player in m_Args.Players)
            {
                // Each seat is looked up by place. The first in-game player with a nonzero
                // PayoutRequested means payouts are still running, so the loop stops there and
                // nothing happens on this call.
                PlayerBlackjack bjPlayer = m_Blackjack.GetPlayerByPlace<PlayerBlackjack>((player as BlackjackPlayerInfo).Place);
                if (bjPlayer.InGame() && bjPlayer.PayoutRequested != 0)
                {
                    needBreak = true;
                    break;
                }
            }

            if (!needBreak)
            {
                // Lowered before ClearTable, so later Update calls do not start a second clear
                // while this callback is pending.
                m_PayoutInProgess = false;
                m_Blackjack.ClearTable(() => 
                {
                    // The hand-end hook runs only when IsNotNULL holds, but Bets runs either way.
                    if (m_Blackjack.IsNotNULL())
                    {
                        m_Blackjack.OnHandEndedForSwitchToMTT();
                    }                         
                    Bets();
                });
            }
        }
    }

    public override void Start()
    {
        // Delayed game events are held while the round sets up. The result path restarts them
        // before the dealer animation, and Bets stops them again.
        EventManager.Instance.StopDelayEvents(EventManager.GameEventTypes);
        (m_Blackjack.Session.Table as BlackjackTableInfo).Round     = BlackjackTableInfo.RoundType.Result;
        // These three handlers are removed only in StopInternal, so each Start adds one
        // subscription of each.
        EventSink.BlackjackPlayerJoin  += EventSink_PlayerJoin;
        EventSink.BlackjackPlayerLeave += EventSink_PlayerLeave;
        EventSink.BlackjackStateBets   += EventSink_StateBets;

        // With null and false, score visibility is turned off for all hands once the dealer has
        // finished waiting.
        m_Blackjack.DealerAnimator.DealerWait(() =>
        {
            m_Blackjack.DealerAnimator.EnableScoresVisibilityForHands(null, false);            
        });

        if (m_Result == null)
        {
            Bets();
        }
        else
        {
            EventManager.Instance.StartDelayEvents(EventManager.GameEventTypes);
            DealerDeal(m_Result.Dealer, () => 
            {
                m_Blackjack.AddChatText(new ChatText
                {
                    Text = Language.Format("POKER_CHAT_DEALER",
                                            System.DateTime.Now.ToShortTimeString(),
                                            m_Result.Dealer.GetLocalizedValueStr(),
                                            m_Result.Dealer.GetLocalizedCardsStr())
                });                
                (m_Blackjack.Session.Table as BlackjackTableInfo).Shoe = m_Result.Shoe;
                // Payout starts only after the dealer's cards are on the table, the chat line is
                // posted and the shoe is taken from the result.
                Payout(m_Result.Players);
            });
        }
    }

    protected override void StopInternal()
    {
        EventSink.BlackjackPlayerJoin  -= EventSink_PlayerJoin;
        EventSink.BlackjackPlayerLeave -= EventSink_PlayerLeave;
        EventSink.BlackjackStateBets   -= EventSink_StateBets;

        // While the game is closing, only the handlers are removed; no table reset happens and
        // PayoutInProgrerss keeps its value.
        if (m_Blackjack.Closing)
            return;

        // If the round stops before Bets has set the Bets round, for example during payout,
        // players are rebuilt from the start args and the table is hard-reset.
        if ((m_Blackjack.Session.Table as BlackjackTableInfo).Round != BlackjackTableInfo.RoundType.Bets)
        {
            ResetPlayersInfo(m_Args);
            m_Blackjack.HardReset();
        }
        m_Blackjack.PayoutInProgrerss = false;
    }

    /// <summary>
    /// Marks the game as paying out, clears all actions and queues a player-state reset after the
    /// dealer wait. It then animates only the difference between the shown dealer hand and the
    /// server's cards. When the dealer has no cards, or the shown cards already match, _OnFinish
    /// runs at once with no animation.
    /// </summary>
    private void DealerDeal(BlackjackHandInfo _Dealer, System.Action _OnFinish)
    {
        m_Blackjack.PayoutInProgrerss = true;
        m_Blackjack.ResetActionsForAllPlayers();
        m_Blackjack.DealerAnimator.DealerWait(ResetPlayerStates);
        // CardsAreValid compares the hand currently shown with the server list; only a mismatch
        // triggers DealDiff.
        if (_Dealer.Cards != null && _Dealer.Cards.Length > 0 && !m_Blackjack.DealerAnimator.CardsAreValid(m_Blackjack.DealerAnimator.DealerHandDesc(), new List<CardInfo>(_Dealer.Cards)))
        {
            m_Blackjack.DealerAnimator.DealDiff(null, 0, _Dealer.Cards, () =>
            {
                bool isBust = _Dealer.HandState == BlackjackHandState.BUST;
                // The attention status is shown only when the dealer's hand state is BUST.
                m_Blackjack.DealerAnimator.SetPoints(null, 0, _Dealer.HandState, true, _Win: -1f, _ShowAttentionStatus: isBust, _DontShowBannerForced: false, _Jump: false);
                m_Blackjack.DealerAnimator.WaitForDecision();
                if (_OnFinish != null)
                {
                    _OnFinish.Invoke();
                }
            });
        }
        else if (_OnFinish != null)
        {
            _OnFinish.Invoke();
        }
    }

    /// <summary>
    /// Only seats that are in game have their displayed state set back to None.
    /// </summary>
    private void ResetPlayerStates()
    {
        foreach (PlayerBlackjack player in m_Blackjack.Players)
        {
            if (player.InGame())
                player.SetPlayerState(BlackjackPlayerAction.None);
        }
    }

    /// <summary>
    /// Counts hands whose CheckPayout returns true. Each callback posts a win line only when the
    /// payout exceeds the stake: Amount 10 and Payout 20 is announced, while Payout 10 or 0 is not.
    /// </summary>
    private void Payout(PlayerInfo[] _Players)
    {
        m_PayoutInProgess = true;
        m_Blackjack.ResetActionsForAllPlayers();
        int count = 0;
        foreach (BlackjackPlayerInfo playerInfo in _Players)
        {
            PlayerBlackjack bjPlayer = m_Blackjack.GetPlayerByPlace<PlayerBlackjack>(playerInfo.Place);
            // Seats not in game are skipped, and their hands add nothing to count.
            if (!bjPlayer.InGame())
                continue;
            // The player's balance is taken from the result before any hand is checked.
            bjPlayer.Info.DAmount = playerInfo.DAmount;
            foreach (BlackjackHandInfo hand in playerInfo.Hands)
            {
                // A per-hand copy, so each callback reads its own hand.
                BlackjackHandInfo bjHand = hand;
                bool payoutSucceed = bjPlayer.CheckPayout(bjHand, false, () =>
                {
                    if (bjHand.Payout > bjHand.Amount)
                    {
                        m_Blackjack.AddChatText(new ChatText
                        {
                            Text = Language.Format("POKER_CHAT_PLAYER_WON", 
                                                    System.DateTime.Now.ToShortTimeString(),
                                                    bjPlayer.BjInfo.Nick,
                                                                   bjHand.Payout.ToString("C", Utility.CurrencyFormatInfo),
                                                                   bjHand.GetLocalizedValueStr(),
                                                                   bjHand.GetLocalizedCardsStr())
                        });
                    }
                });

                if (payoutSucceed)
                {
                    count++;
                }
            }
        }

        // With no payout started, Update would have nothing to wait for, so the same
        // clear-then-Bets sequence runs here directly.
        if (count == 0)
        {
            m_PayoutInProgess = false;
            m_Blackjack.ClearTable(() =>
            {
                if (m_Blackjack.IsNotNULL())
                {
                    m_Blackjack.OnHandEndedForSwitchToMTT();
                }   
                Bets();
            });
        }
    }

    /// <summary>
    /// Removes leftover table UI, dealer points and the insurance balloon, and rebuilds seat data
    /// from _Args.
    /// </summary>
    private void Reset(BlackjackStateBetsEventArgs _Args)
    {
        m_Blackjack.Miscellaneous.RemoveNextRoundLabel();
        m_Blackjack.ShowPlace(false);
        m_Blackjack.PayoutInProgrerss = false;
        m_Blackjack.ClearTable(null);
        m_Blackjack.ResetActionsForAllPlayers();
        ResetPlayersInfo(_Args);
        
        m_Blackjack.DealerAnimator.SetPoints(null, 0, BlackjackHandState.NONE, false, _Win: -1f);
        m_Blackjack.Miscellaneous.RemoveInsuranceBalloon();        
    }

    /// <summary>
    /// Display states are reset first. Then each in-game seat listed in _Args is reset from its
    /// info; seats missing from _Args keep their data.
    /// </summary>
    private void ResetPlayersInfo(BlackjackStateBetsEventArgs _Args)
    {        
        ResetPlayerStates();
        foreach (BlackjackPlayerInfo playerInfo in _Args.Players)
        {
            PlayerBlackjack bjPlayer = m_Blackjack.GetPlayerByPlace<PlayerBlackjack>(playerInfo.Place);
            if (bjPlayer.InGame())
                bjPlayer.Reset(playerInfo);
        }
    }

    private void Bets()
    {        
        // Uses the bets event held during result or payout if one arrived, and otherwise the start
        // args.
        BlackjackStateBetsEventArgs args = m_ModifiedArgs ?? m_Args;
        (m_Blackjack.Session.Table as BlackjackTableInfo).Shoe = args.Shoe;
        EventManager.Instance.StopDelayEvents(EventManager.GameEventTypes);

        m_Blackjack.AddChatText(new ChatText
        {
            Text = Language.Get("POKER_TUTORIAL_TIP_36")
        });

        m_PayoutInProgess = false;

        (m_Blackjack.Session.Table as BlackjackTableInfo).Round  = BlackjackTableInfo.RoundType.Bets;
        (m_Blackjack.Session.Table as BlackjackTableInfo).DealID = m_Args.DealID;
        (m_Blackjack.Session.Table as BlackjackTableInfo).Shoe   = m_Args.Shoe;

        // Seats are rebuilt from args, so a bets event that arrived during payout decides the new
        // player data.
        Reset(args);

        // The buy-in dialog opens only for the local manual player who is not leaving and whose
        // DAmount is below the category MinBet. For example, MinBet 5 with DAmount 3 opens it.
        PlayerManualBlackjack localPlayer = m_Blackjack.GetPlayerByID(Account.instance.ID) as PlayerManualBlackjack;
        BlackjackTableInfo tmpTableInfo = m_Blackjack.Session.Table as BlackjackTableInfo;
        if (localPlayer != null && !localPlayer.Leave
            && localPlayer.BjInfo.DAmount < tmpTableInfo.Category.MinBet)
        {
            UIDialogChipsBuyInGame.Instantiate(m_Blackjack, m_Blackjack.Session.Table, localPlayer, (_Amount, _AutoRebuyEnabled) =>
            {
                m_Blackjack.Session.AutoRebuyEnabled = _AutoRebuyEnabled;

                // Sends the chosen amount and auto-rebuy flag. On failure it closes the processing
                // indicator and shows the transfer-limit error.
                GameClient.instance.Send(new Network.Packets.BlackjackPayInTable(m_Blackjack.Session.Table.ID, _Amount, _AutoRebuyEnabled, () =>
                {
                }, ()=>
                {
                    UIProcessing.DestroyInstance();
                    UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_GET_TRANSFER_LIMIT"), true, UIDialog.BehaviourType.HideIfHidden);
                }));

                // This info dialog appears right after sending, without waiting for the server
                // reply.
                UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("GENERAL_INFO"), Language.Get("DIALOG_CHIPS_ADDINGAME_INFO"), true, UIDialog.BehaviourType.HideIfHidden, true);
            },
            () =>
            {
            },
            m_Blackjack.Session.AutoRebuyEnabled);
        }

        // false means every in-game seat gets its actions, not only seats that already have some.
        UpdatePlayerActions(args, false);
    }

    /// <summary>
    /// Gives each hand of each in-game seat its actions, with the countdown used as both timeout
    /// values. With _UpdateOnlyActiveHands set, seats whose Actions is None are skipped.
    /// </summary>
    private void UpdatePlayerActions(BlackjackStateBetsEventArgs _Args, bool _UpdateOnlyActiveHands)
    {        
        float timeout = _Args.Countdown;
        foreach (BlackjackPlayerInfo playerInfo in _Args.Players)
        {
            PlayerBlackjack bjPlayer = m_Blackjack.GetPlayerByPlace<PlayerBlackjack>(playerInfo.Place);
            if (bjPlayer.InGame() && (!_UpdateOnlyActiveHands || bjPlayer.Actions != BlackjackPlayerAction.None))
            {
                foreach (BlackjackHandInfo handInfo in playerInfo.Hands)
                {
                    bjPlayer.SetActions(_Args.DealID, handInfo.Number, handInfo.Actions, timeout, timeout);
                }
            }
        }
    }

    private void EventSink_PlayerJoin(BlackjackPlayerJoinEventArgs _Args)
    {
        // Events for other tables are ignored, here and in the other two handlers.
        if (_Args.TableID != m_Args.TableID)
            return;

        List<PlayerInfo> players = new List<PlayerInfo>(m_Args.Players);
        // Null entries and any entry with the same ID are dropped before appending, so a rejoin
        // leaves one entry.
        players.RemoveAll(_P => _P == null || _P.ID == _Args.Player.ID);
        players.Add(_Args.Player);
        m_Args.Players = players.ToArray();
    }

    private void EventSink_PlayerLeave(BlackjackPlayerLeaveEventArgs _Args)
    {
        if (_Args.TableID != m_Args.TableID)
            return;

        List<PlayerInfo> players = new List<PlayerInfo>(m_Args.Players);
        // Null entries are dropped along with the leaving player.
        players.RemoveAll(_P => _P == null || _P.ID == _Args.PlayerID);
        m_Args.Players = players.ToArray();
    }

    private void EventSink_StateBets(BlackjackStateBetsEventArgs _Args)
    {
        if (_Args.TableID != m_Args.TableID)
            return;

        // During Bets, only seats that already have actions are refreshed. Otherwise the event is
        // stored for Bets, replacing any earlier one.
        if ((m_Blackjack.Session.Table as BlackjackTableInfo).Round == BlackjackTableInfo.RoundType.Bets)
        {
            UpdatePlayerActions(_Args, true);
        }
        else
        {
            m_ModifiedArgs = _Args;
        }
    }
}
