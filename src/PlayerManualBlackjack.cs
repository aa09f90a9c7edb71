/*
 * Drives the seat the local user plays. It works out bet limits and button labels, sends bet,
 * stand, hit, split, double-down and insurance requests to the server, and updates local money and
 * the control bar without waiting for a reply. SetActions is the hub: after the base stores the
 * new actions, it runs any preselected deferred action, refreshes the control bar if the round or
 * actions changed, and records whether the player has nothing to do. EnableHandAction schedules an
 * automatic deal at the end of the countdown and an alert partway through the timeout, and
 * DisableHandAction cancels both. Update also rechecks the control state every frame.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Network.Packets;
using UnityEngine;
using Random = UnityEngine.Random;

#endregion

public class PlayerManualBlackjack : PlayerBlackjack {
    /// <summary>
    /// Fraction of the timeout that is still left when the turn alert plays. Example: with a
    /// timeout of 20 and a countdown of 15, the alert fires after 15 − 10 = 5 seconds.
    /// </summary>
    private const float ALERT_PERCENT_TIMEOUT = 0.5f;
    /// <summary>
    /// Seconds. If the Bets round has less than this left on its countdown and the seat has no bet,
    /// the wait-for-next-round balloon is shown.
    /// </summary>
    private const float NEXT_ROUND_LABEL_LATENCY = 2f;

    /// <summary>
    /// Amount of the last confirmed bet. It stays zero until the first ConfirmBet, and while it is
    /// zero, repeat and double bet are unavailable.
    /// </summary>
    private double m_LastBet;

    /// <summary>
    /// Snapshot of the round and actions taken the last time CheckControlState ran. The control bar
    /// is refreshed only when either of them changes.
    /// </summary>
    private BlackjackTableInfo.RoundType m_PrevRound;
    private BlackjackPlayerAction m_PrevAction;
    /// <summary>
    /// Set by Stand, Hit, Split and DobleDown, and cleared once the round is no longer Decisions.
    /// It lets the control bar update after the player's own decision, even though the table is now
    /// waiting.
    /// </summary>
    private bool m_MadeDecision = false;

    public override PlayerType Type {
        get { return PlayerType.Manual; }
    }

    public bool PlayerHasNotActions { get; private set; }

    public BlackjackDeferedAction DeferredAction { get; private set; }

    public override bool ZoomOnPayout {
        get { return true; }
    }

    public override bool MuteAchiviementsOnDeal {
        get { return true; }
    }

    /// <summary>
    /// The label shows the current hand's amount, and is empty when Double is not offered or there
    /// is no current hand.
    /// </summary>
    public string DoubleDownValue() {
        if ((m_Actions & BlackjackPlayerAction.Double) == 0 || GetCurrHand() == null) {
            return string.Empty;
        }
        return GetCurrHand().Amount.ToDisplayCurrencyString(true);
    }

    public string SplitValue() {
        if ((m_Actions & BlackjackPlayerAction.Split) == 0 || GetCurrHand() == null) {
            return string.Empty;
        }
        return GetCurrHand().Amount.ToDisplayCurrencyString(true);
    }

    public string DoubleBetValue() {
        if (!DoubleBetAvaible()) {
            return string.Empty;
        }
        // Example: a last bet of 50 shows 100, but only if BetAvaible(100) passes.
        return (2 * m_LastBet).ToDisplayCurrencyString(true);
    }

    public bool DoubleBetAvaible() {
        return m_LastBet > 0 && BetAvaible(2 * m_LastBet);
    }

    public string InsuranceValue() {
        if (!InsuranceAvailable() || GetCurrHand() == null) {
            return string.Empty;
        }
        // Insurance is half the hand, rounded up. A hand of 25 gives 12.5, which rounds to 13.
        return Math.Ceiling(0.5 * GetCurrHand().Amount).ToDisplayCurrencyString(true);
    }

    public bool InsuranceAvailable() {
        return (m_Actions & BlackjackPlayerAction.Insurance) != 0;
    }

    public string RepeatValue() {
        if (!RepeatBetAvaible()) {
            return string.Empty;
        }
        return m_LastBet.ToDisplayCurrencyString(true);
    }

    public bool RepeatBetAvaible() {
        return m_LastBet > 0 && BetAvaible(m_LastBet);
    }

    public void DoubleBet() {
        if (DoubleBetAvaible()) {
            ConfirmBet(2 * m_LastBet);
        }
    }

    public void MakeMinBet() {
        double minBet = MinBetValue();
        if (BetAvaible(minBet)) {
            ConfirmBet(minBet);
        }
    }

    public void MakeMaxBet() {
        double maxBet = MaxBetValue();
        if (BetAvaible(maxBet)) {
            ConfirmBet(maxBet);
        }
    }

    public void RepeatBet() {
        if (RepeatBetAvaible()) {
            ConfirmBet(m_LastBet);
        }
    }

    public override void SetActions(long _DealID, int _HandID, BlackjackPlayerAction _Actions, float _Timeout = 0f, float _Countdown = 0f) {
        base.SetActions(_DealID, _HandID, _Actions, _Timeout, _Countdown);

        CheckDeferedAction();
        CheckControlState();

        // Set from the actions passed to this call after the deferred action has run. The table
        // reads it through UpdateProgressAvailabilities.
        PlayerHasNotActions = _Actions == BlackjackPlayerAction.None;

        m_Table.UpdateProgressAvailabilities();
    }

    /// <summary>
    /// Never below the table minimum. With a minimum of 10, a last bet of 5 gives 10, a last bet of
    /// 30 gives 30, and no last bet gives 10.
    /// </summary>
    public double LastBetValue() {
        double minBet = MinBetValue();
        if (m_LastBet != 0) {
            return Math.Max(minBet, m_LastBet);
        }
        return minBet;
    }

    /// <summary>
    /// Returns 0 when Bet is not offered, when there is no current hand, or when the balance
    /// DAmount is below the category minimum.
    /// </summary>
    public double MinBetValue() {
        if ((m_Actions & BlackjackPlayerAction.Bet) == 0) {
            return 0;
        }

        if (GetCurrHand() == null) {
            return 0;
        }

        double minBet = GetTableInfo().Category.MinBet;

        if (m_Info.DAmount < minBet) {
            return 0;
        }

        return minBet;
    }

    /// <summary>
    /// The maximum is the smaller of the category Total and the balance. Example: Total 500 and
    /// balance 300 give 300.
    /// </summary>
    public double MaxBetValue() {
        if ((m_Actions & BlackjackPlayerAction.Bet) == 0) {
            return 0;
        }

        if (GetCurrHand() == null) {
            return 0;
        }

        double maxBetBuyIn = GetTableInfo().Category.Total;

        return Math.Min(maxBetBuyIn, m_Info.DAmount);
    }

    /// <summary>
    /// The new bet must fit the balance, and the hand's existing bet plus the new bet must not
    /// exceed Total. Example: with 100 already on the hand, a bet of 450 makes 550, which is over a
    /// Total of 500, so it returns false.
    /// </summary>
    public bool BetAvaible(double _Bet) {
        if ((m_Actions & BlackjackPlayerAction.Bet) == 0) {
            return false;
        }

        if (GetCurrHand() == null) {
            return false;
        }

        double maxBetBuyIn = GetTableInfo().Category.Total;

        double currentBetForHand = GetBetForHand(m_HandID);
        double totalBetForHand = currentBetForHand + _Bet;
        return _Bet <= m_Info.DAmount && totalBetForHand <= maxBetBuyIn;
    }

    public override void Initialize(Table _Table, PlayerInfo _Info, bool _Created) {
        // Starts as true, so the seat counts as having no actions until the first SetActions call.
        PlayerHasNotActions = true;

        base.Initialize(_Table, _Info, _Created);
        m_Table.GUICamera.ShowPlace(PlaceIndex, false);

        // Only a seat that was joined rather than created checks whether the wait balloon is
        // needed.
        if (!_Created) {
            CheckNextRoundBaloon(false);
        }
    }

    public void CheckNextRoundBaloon(bool _CheckCountdown) {
        // A hand that already holds a bet needs no balloon.
        if (GetCurrHand() != null && GetCurrHand().Amount > 0) {
            return;
        }

        BlackjackTableInfo info = (BlackjackTableInfo)m_Table.Session.Table;
        // The balloon appears in two cases. The first is the Bets round ending: this applies only
        // when _CheckCountdown is set, under 2 seconds remain, and there is a nonzero timeout. The
        // second is any round other than Bets or None being in progress.
        if ((info.Round == BlackjackTableInfo.RoundType.Bets && _CheckCountdown && info.Countdown < NEXT_ROUND_LABEL_LATENCY && info.Timeout > 0.001f) ||
            (info.Round != BlackjackTableInfo.RoundType.Bets && info.Round != BlackjackTableInfo.RoundType.None)) {
            m_Table.Miscellaneous.ShowWaitForNextRoundBaloon();
        }
    }

    public override void Unitialize() {
        base.Unitialize();
        m_Table.GUICamera.Spectate();
        UpdateControlBar(true);
    }

    public override void TryShowHand(bool _NewHand, bool _Instant) {
        base.TryShowHand(_NewHand, _Instant);
        // When decisions such as Hit, Double, Stand or Split are offered, the table shows the
        // player's place.
        if (ActionHasDecisions(m_Actions)) {
            m_Table.ShowPlace(true);
        }
    }

    private void Update() {
        CheckControlState();
    }

    private bool ActionHasDecisions(BlackjackPlayerAction _Action) {
        return (_Action & BlackjackPlayerAction.Hit) != 0 ||
               (_Action & BlackjackPlayerAction.Double) != 0 ||
               (_Action & BlackjackPlayerAction.Stand) != 0 ||
               (_Action & BlackjackPlayerAction.Split) != 0;
    }

    #region Bets

    /// <summary>
    /// A deal needs a positive bet on the current hand, the Bet action, and a current hand. The bet
    /// must also lie between the first chip value Chips[0] and the category Total.
    /// </summary>
    public bool DealAvaible() {
        double currentBetForHand = GetBetForHand(m_HandID);
        if (currentBetForHand <= 0) {
            return false;
        }

        if ((m_Actions & BlackjackPlayerAction.Bet) == 0) {
            return false;
        }

        if (GetCurrHand() == null) {
            return false;
        }

        double maxBetBuyIn = GetTableInfo().Category.Total;

        double minBetBuyIn = GetTableInfo().Category.Chips[0];
        if (currentBetForHand > maxBetBuyIn) {
            return false;
        }

        if (currentBetForHand < minBetBuyIn) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Only the difference from the hand's existing bet is charged. With 20 on the hand, a bet of
    /// 50 deducts 30 from both DAmount and Money, and a lower bet gives money back.
    /// </summary>
    public void ConfirmBet(double _Bet) {
        double diff = _Bet - GetBetForHand(m_HandID);

        m_Info.DAmount -= diff;
        Money -= diff;
        GetCurrHand().Amount = _Bet;

        // Actions are cleared before the request is sent. Because the call passes None,
        // CheckDeferedAction runs nothing further.
        SetActions(m_DealID, m_HandID, BlackjackPlayerAction.None);

        // Seats are sent numbered from 1. The bet is cast to ulong, which drops any fractional
        // part.
        GameClient.instance.Send(new BlackjackConfirmBet(Table.Session.Table.ID, (ulong)_Bet, PlaceIndex + 1, m_DealID));

        m_Table.DealerAnimator.Bet(this, _Bet, null, () => {
            if (!this.InGame()) {
                return;
            }

            m_Table.DealerAnimator.Stack(this, _Bet, null, null, false, m_HandID);

            m_Table.Miscellaneous.ShowStackValue(this, false);
        }, false, m_HandID);

        // Remembered for RepeatBet and DoubleBet, and for the button labels they drive.
        m_LastBet = _Bet;

        UpdateControlBar();

        SetConfirm(true);
    }

    #endregion

    #region Game play

    /// <summary>
    /// Each decision sends its request, marks that a decision was made, and replaces the actions
    /// while keeping the countdown. Hit sets Waiting instead of None, so CheckControlState does not
    /// treat the seat as idle.
    /// </summary>
    public void Stand() {
        GameClient.instance.Send(new BlackjackStand(Table.Session.Table.ID, m_HandID, PlaceIndex + 1, m_DealID));
        m_MadeDecision = true;
        SetActions(m_DealID, m_HandID, BlackjackPlayerAction.None, 0f, Countdown);
    }

    public void Hit() {
        GameClient.instance.Send(new BlackjackHit(Table.Session.Table.ID, m_HandID, PlaceIndex + 1, m_DealID));
        m_MadeDecision = true;
        SetActions(m_DealID, m_HandID, BlackjackPlayerAction.Waiting, 0f, Countdown);
    }

    public void Split() {
        GameClient.instance.Send(new BlackjackSplit(Table.Session.Table.ID, m_HandID, PlaceIndex + 1, m_DealID));
        m_MadeDecision = true;
        SetActions(m_DealID, m_HandID, BlackjackPlayerAction.None, 0f, Countdown);
    }

    public void DobleDown() {
        GameClient.instance.Send(new BlackjackDoubleDown(Table.Session.Table.ID, m_HandID, PlaceIndex + 1, m_DealID));
        m_MadeDecision = true;
        SetActions(m_DealID, m_HandID, BlackjackPlayerAction.None, 0f, Countdown);
    }

    /// <summary>
    /// Unlike the decision methods, Insure neither marks a decision nor keeps the countdown.
    /// </summary>
    public void Insure(bool _Insurance) {
        GameClient.instance.Send(new BlackjackInsure(Table.Session.Table.ID, PlaceIndex + 1, m_DealID, _Insurance));
        SetActions(m_DealID, m_HandID, BlackjackPlayerAction.None);
    }

    #endregion


    /// <summary>
    /// Flags chosen ahead of time. CheckDeferedAction applies them once the matching round and
    /// action arrive.
    /// </summary>
    public void SetDeferredAction(BlackjackDeferedAction _Action) {
        DeferredAction = _Action;
    }

    protected override bool ShouldShowProgress() {
        return true;
    }

    protected override void PlayWinSound() {
        m_Table.SimpleWinSound();
        m_Table.ChipsComeSound();
    }

    protected override void InvokeResetAction() {
        // Plays a missed-bet sound when a betting action resets while the current hand still has
        // no bet.
        if ((m_Actions & BlackjackPlayerAction.Bet) != 0 && GetCurrHand().Amount == 0) {
            m_Table.SoundStore.PlaySfx2D("BetMissed", -1f, false);
        }
        base.InvokeResetAction();
    }

    protected override void OnCardActionBegin() {
        // Game events are held back while cards are being handed out.
        EventManager.Instance.StartDelayEvents(EventManager.GameEventTypes);
    }

    protected override void OnCardActionEnd() {
        m_Table.DealerAnimator.DealerWait(() => {
            BlackjackTableInfo.RoundType round = (m_Table.Session.Table as BlackjackTableInfo).Round;

            // After the dealer waits, held events are released, except in the Bets and Result
            // rounds, where they stay delayed.
            if (round != BlackjackTableInfo.RoundType.Bets && round != BlackjackTableInfo.RoundType.Result) {
                EventManager.Instance.StopDelayEvents(EventManager.GameEventTypes);
            }
        });
    }

    #region UI

    /// <summary>
    /// Each check needs the matching round, the offered action, and the deferred flag. Insure,
    /// Split and RepeatBet all end by setting actions to None, which re-enters this method without
    /// matching again.
    /// </summary>
    private void CheckDeferedAction() {
        if ((m_Table.Session.Table as BlackjackTableInfo).Round == BlackjackTableInfo.RoundType.Insurance) {
            if ((m_Actions & BlackjackPlayerAction.Insurance) != 0) {
                if ((DeferredAction & BlackjackDeferedAction.INSURANCE) != 0) {
                    Insure(true);
                }
            }
        }

        if ((m_Table.Session.Table as BlackjackTableInfo).Round == BlackjackTableInfo.RoundType.Decisions) {
            if ((m_Actions & BlackjackPlayerAction.Split) != 0) {
                if ((DeferredAction & BlackjackDeferedAction.SPLIT) != 0) {
                    Split();
                }
            }
        }

        if ((m_Table.Session.Table as BlackjackTableInfo).Round == BlackjackTableInfo.RoundType.Bets) {
            if ((m_Actions & BlackjackPlayerAction.Bet) != 0) {
                if ((DeferredAction & BlackjackDeferedAction.REPEAT) != 0) {
                    RepeatBet();
                }
            }
        }
    }

    private void CheckControlState() {
        // When the round is Decisions, actions are None and the countdown is running, the bar is
        // left unchanged unless this player has just decided.
        if (m_PrevRound != (m_Table.Session.Table as BlackjackTableInfo).Round || m_PrevAction != m_Actions) {
            m_PrevRound = (m_Table.Session.Table as BlackjackTableInfo).Round;
            m_PrevAction = m_Actions;

            bool waitingForPlayerAction = m_PrevRound == BlackjackTableInfo.RoundType.Decisions && m_PrevAction == BlackjackPlayerAction.None && Countdown > 0;
            if (m_PrevRound != BlackjackTableInfo.RoundType.Decisions) {
                m_MadeDecision = false;
            }

            if (waitingForPlayerAction == false || m_MadeDecision) {
                UpdateControlBar();
            }
        }
    }

    /// <summary>
    /// Returns 0 when no hand has the given number.
    /// </summary>
    protected double GetBetForHand(int _HandId) {
        foreach (BlackjackHandInfo handInfo in m_Info.Hands) {
            if (handInfo.Number == _HandId) {
                return handInfo.Amount;
            }
        }

        return 0;
    }

    private BlackjackTableInfo GetTableInfo() {
        return m_Table.Session.Table as BlackjackTableInfo;
    }

    protected override void EnableHandAction(BlackjackPlayerAction _Action, float _Timeout, float _Countdown) {
        base.EnableHandAction(_Action, _Timeout, _Countdown);

        if ((m_Actions & BlackjackPlayerAction.Bet) != 0) {
            // The pending deal is cancelled first, so only one is scheduled, and it fires when the
            // betting countdown ends.
            CancelInvoke("InvokeDeal");
            Invoke("InvokeDeal", _Countdown);
        }

        if ((m_Actions & BlackjackPlayerAction.Insurance) != 0) {
            // The insurance balloon is skipped when insurance was already preselected.
            if ((DeferredAction & BlackjackDeferedAction.INSURANCE) == 0) {
                m_Table.Miscellaneous.ShowInsurranceBalloon();
            }
        }

        if (_Timeout > 0 && _Countdown > 0) {
            CancelInvoke("InvokeAlert");
            // An alert is only scheduled if the countdown is still longer than the alert point;
            // otherwise that point has already passed.
            if (_Countdown > _Timeout * ALERT_PERCENT_TIMEOUT) {
                Invoke("InvokeAlert", _Countdown - _Timeout * ALERT_PERCENT_TIMEOUT);
            }

            MultiviewManager.Instance.WarningViewSlot(Table);
        }
    }

    protected override void DisableHandAction() {
        base.DisableHandAction();
        CancelInvoke("InvokeDeal");
        CancelInvoke("InvokeAlert");
    }

    private void InvokeDeal() {
        if (!this.InGame()) {
            return;
        }

        if (DealAvaible()) {
            // Confirms the total of the bets over all hands, but only if the current hand's bet
            // passes DealAvaible.
            ConfirmBet(GetTotalBetForAllHands());
        }
    }

    private void InvokeAlert() {
        if (!this.InGame()) {
            return;
        }

        m_Table.SoundStore.PlaySfx2D("PlayerTurn", -1f, false);
        if (Account.instance.EnableVibration) {
            Handheld.Vibrate();
        }
    }

    /// <summary>
    /// The round passed to the bar becomes None when hiding, when the round is Insurance but
    /// insurance is not offered, and when there are no actions, except in Decisions while a
    /// countdown runs. Example: Bets round with no actions gives None.
    /// </summary>
    private void UpdateControlBar(bool _Hide = false) {
        BlackjackTableInfo.RoundType round = _Hide ? BlackjackTableInfo.RoundType.None : (m_Table.Session.Table as BlackjackTableInfo).Round;

        if (round == BlackjackTableInfo.RoundType.Insurance && (m_Actions & BlackjackPlayerAction.Insurance) == 0) {
            round = BlackjackTableInfo.RoundType.None;
        }

        if (m_Actions == BlackjackPlayerAction.None) {
            if (round != BlackjackTableInfo.RoundType.Decisions || Countdown <= 0) {
                round = BlackjackTableInfo.RoundType.None;
            }
        }

        m_Table.ControlBar.UpdateActions(m_Actions, this, round);
    }

    #endregion
}
