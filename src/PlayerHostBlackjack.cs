/*
 * Mirrors bets made for one seat by events that arrive from the event sink, rather than by local
 * input. The handler keeps only events for this table and seat. It writes the bet amount and the
 * remaining balance into the seat's hands and money, then animates the chips. Events that arrive
 * outside the Bets round are queued and replayed when SetActions grants the Bet action. Initialize
 * subscribes the handler and StopListening unsubscribes it, so bets are only applied between those
 * two calls.
 */
#region

using System.Collections.Generic;

#endregion

public class PlayerHostBlackjack : PlayerBlackjack {
    /// <summary>
    /// Holds bet events received while the table round was not Bets. SetActions drains this queue
    /// once the Bet action is granted.
    /// </summary>
    private Queue<BlackjackPlayerBetEventArgs> m_DefferedBets = new Queue<BlackjackPlayerBetEventArgs>();

    public override PlayerType Type {
        get { return PlayerType.Host; }
    }

    public override void Initialize(Table _Table, PlayerInfo _Info, bool _Created) {
        base.Initialize(_Table, _Info, _Created);
        EventSink.BlackjackPlayerBet += EventSink_Bet;
    }

    public override void StopListening() {
        base.StopListening();
        EventSink.BlackjackPlayerBet -= EventSink_Bet;
    }

    public override void Unitialize() {
        base.Unitialize();
    }

    /// <summary>
    /// The round check runs before the deal check, so an early event is queued whatever its deal
    /// ID. When the event is replayed, an event whose deal ID does not match the current one is
    /// dropped.
    /// </summary>
    private void EventSink_Bet(BlackjackPlayerBetEventArgs _Args) {
        if (_Args.TableID != Table.Session.Table.ID) {
            return;
        }

        if (_Args.PlaceID != m_Info.Place) {
            return;
        }

        if ((m_Table.Session.Table as BlackjackTableInfo).Round != BlackjackTableInfo.RoundType.Bets) {
            m_DefferedBets.Enqueue(_Args);
            return;
        }

        if (_Args.DealID != m_DealID) {
            return;
        }

        // Every hand whose Number equals the event's HandID is updated. DAmount is the seat
        // balance after the bet, and it is written to both the player info and Money.
        foreach (BlackjackHandInfo handInfo in m_Info.Hands) {
            if (handInfo.Number != _Args.HandID) {
                continue;
            }

            m_Info.DAmount = _Args.DAmount;
            handInfo.Amount = _Args.Amount;
            Money = _Args.DAmount;

            // The callback skips the stack refresh if the player left the game while the chips
            // were animating.
            m_Table.DealerAnimator.Bet(this, handInfo.Amount, null, () => {
                if (!this.InGame()) {
                    return;
                }

                UpdateStackValue();

                m_Table.Miscellaneous.ShowStackValue(this, false);
            }, false, handInfo.Number);

            // A confirmed bet clears the seat's actions with None. That call does not include Bet,
            // so it does not trigger another replay.
            SetConfirm(_Args.Confirmed);
            if (_Args.Confirmed) {
                SetActions(m_DealID, _Args.HandID, BlackjackPlayerAction.None);
            }
        }
    }

    public override void SetActions(long _DealID, int _HandID, BlackjackPlayerAction _Actions, float _Timeout = 0f, float _Countdown = 0f) {
        base.SetActions(_DealID, _HandID, _Actions, _Timeout, _Countdown);

        if (HasAction(BlackjackPlayerAction.Bet)) {
            // The queue is copied and cleared before the replay. A replayed event may be enqueued
            // again, and enqueuing into a Queue while a foreach is running over it throws
            // InvalidOperationException.
            Queue<BlackjackPlayerBetEventArgs> requeue = new Queue<BlackjackPlayerBetEventArgs>(m_DefferedBets);
            m_DefferedBets.Clear();

            foreach (BlackjackPlayerBetEventArgs args in requeue) {
                EventSink_Bet(args);
            }
        }
    }

    /// <summary>
    /// Adds every hand of the manual player to the base list, unless that player is leaving. All
    /// hands share one ID array taken from the manual player's hand list.
    /// </summary>
    protected override List<BlackjackDealerAnimator.HandDescriptor> GetVisibleStatusHandList() {
        List<BlackjackDealerAnimator.HandDescriptor> handList = base.GetVisibleStatusHandList();

        if (m_Table.ManualPlayer != null && !m_Table.ManualPlayer.Leave) {
            int[] handIds = BlackjackHandInfo.GetIds(m_Table.ManualPlayer.BjInfo.Hands);
            foreach (BlackjackHandInfo blackjackHandInfo in m_Table.ManualPlayer.BjInfo.Hands) {
                handList.Add(new BlackjackDealerAnimator.HandDescriptor(m_Table.ManualPlayer.PlaceIndex, blackjackHandInfo.Number, handIds));
            }
        }

        return handList;
    }

    /// <summary>
    /// Progress is shown when a pending action is neither Bet nor Insurance. During a Bet or
    /// Insurance action it is shown only after the table reports that the manual player has no
    /// actions left. With no actions at all, it returns false.
    /// </summary>
    protected override bool ShouldShowProgress() {
        if (!HasAction(BlackjackPlayerAction.Bet) &&
            !HasAction(BlackjackPlayerAction.Insurance) &&
            m_Actions != BlackjackPlayerAction.None) {
            return true;
        }

        if (HasAction(BlackjackPlayerAction.Insurance) || HasAction(BlackjackPlayerAction.Bet)) {
            if (m_Table.PlayerManualHasNotActions()) {
                return true;
            }
        }

        return false;
    }
}
