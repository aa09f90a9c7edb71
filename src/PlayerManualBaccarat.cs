/*
 * Drives the locally controlled seat at a baccarat table. Chip placement, clearing, repeating and
 * doubling become per-cell bet differences. These are checked against the wallet, the table total,
 * the per-cell minimum and maximum, and cell compatibility; the accepted parts are applied to the
 * player's info, and the full set of cell amounts is sent to the server. Bets are confirmed either
 * by an explicit SendBets(true) or automatically when the action countdown drops under one second
 * while unconfirmed bets exist. Each frame, the round and allowed actions are compared with the
 * last seen values, and only a change refreshes the bet control and control bar.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerManualBaccarat : PlayerBaccarat
{
    #region Overrides

    public override PlayerType Type
    {
        get { return PlayerType.Manual; }
    }

    #endregion
    /// <summary>
    /// Copy of the cell bets taken at the last confirming send that had at least one positive
    /// amount; it is the source for repeat and double.
    /// </summary>
    BaccaratBetInfo[] m_LastBets;
    /// <summary>
    /// Last round and action set seen by CheckControlState; a change in either one triggers the UI
    /// refresh.
    /// </summary>
    BaccaratTableInfo.RoundType m_PrevRound;
    BaccaratPlayerAction m_PrevAction;
    /// <summary>
    /// Share of the action timeout at which the alert fires: with a 10 s timeout and a 7 s
    /// countdown, the alert is scheduled 7 - 5 = 2 s later.
    /// </summary>
    const float VIBRATE_PERCENT_TIMEOUT = 0.5f;

    public bool PlayerHasNotActions { get; private set; }

    /// <summary>
    /// Countdown threshold, in seconds, below which UpdateHandAction confirms pending bets.
    /// </summary>
    float ConfirmTimeout
    {
        get { return 1f; } // seconds
    }
    
    /// <summary>
    /// Builds a negative difference equal to each cell's current amount, so CreateBet brings every
    /// cell back to zero; cells already at zero give a zero difference that CreateBet skips.
    /// </summary>
    public void ClearAllBets() 
    {
        if (!CleanBetAvailable()) return;
        List<BaccaratBetInfo> betDiff = new List<BaccaratBetInfo>();
        for (int i = 0; i < m_Info.Bets.Length; ++i) 
        {
            var bet = m_Info.Bets[i];
            betDiff.Add(new BaccaratBetInfo(bet.CellType, -bet.Amount));
        }

        CreateBet(betDiff.ToArray(), false);
    }


    public void DoubleLastBet()
    {
        if(!DoubleLastBetAvaible()) return;

        // Doubling is only offered while this player has no bets on the table, so the doubled
        // amounts become the new cell totals.
        CreateBet(GetDoubleLastBets(), false);
    }

    /// <summary>
    /// Returns an empty string when repeating is not possible, so the caller can show no value.
    /// </summary>
    public string RepeatLastBetValue()
    {
        if (!RepeatLastBetAvailable())
            return string.Empty;

        return Utility.ToDisplayCurrencyString(GetTotalBetAmount(m_LastBets));
    }

    public string DoubleLastBetValue()
    {
        if (!DoubleLastBetAvaible())
            return string.Empty;

        return Utility.ToDisplayCurrencyString(GetTotalBetAmount(GetDoubleLastBets()));
    }

    /// <summary>
    /// Doubles each remembered bet whose absolute amount exceeds 0.1 and drops the rest: last bets
    /// PLAYER 50 and TIE 0 give a single PLAYER 100. Null last bets give an empty array.
    /// </summary>
    BaccaratBetInfo[] GetDoubleLastBets()
    {
        if (m_LastBets == null)
            return new BaccaratBetInfo[0];

        var bets = new List<BaccaratBetInfo>();
        for (int i = 0; i < m_LastBets.Length; ++i)
        {
            BaccaratBetInfo bet = m_LastBets[i];
            if (System.Math.Abs(bet.Amount) > 0.1)
            {
                bets.Add(new BaccaratBetInfo(bet.CellType, bet.Amount * 2));
            }
        }

        return bets.ToArray();
    }
    
    public bool BetActionAvailable()
    {
        return (m_Actions & BaccaratPlayerAction.Bet) != 0;
    }

    public void RepeatLastBet()
    {
        if(!RepeatLastBetAvailable()) return;
        CreateBet(m_LastBets, false);
    }

    /// <summary>
    /// Requires the betting round, no current bets and remembered bets; the doubled set must then
    /// pass both the table-wide and the per-cell checks.
    /// </summary>
    public bool DoubleLastBetAvaible()
    {
        if (!CanMakeBets()) return false;
        if (GetTotalBets() > 0) return false;
        if (m_LastBets == null || m_LastBets.Length == 0) return false;
        return BetsAvailable(GetDoubleLastBets());
    }

    public bool CleanBetAvailable()
    {
        return GetTotalBets() > 0;
    }

    public bool RepeatLastBetAvailable()
    {
        if (!CanMakeBets()) return false;
        if (GetTotalBets() > 0) return false;
        if (m_LastBets == null || m_LastBets.Length == 0) return false;
        return BetsAvailable(m_LastBets);
    }

    /// <summary>
    /// Checks the summed amount against the table-wide limits first. Each non-negligible cell
    /// amount must then be accepted in full by BetAvailable, so a bet that would only partly fit
    /// counts as unavailable.
    /// </summary>
    bool BetsAvailable(BaccaratBetInfo[] _Bets)
    {
        if (!TotalBetAvailable(GetTotalBetAmount(_Bets))) return false;
        for (int i = 0; i < _Bets.Length; ++i)
        {
            BaccaratBetInfo bet = _Bets[i];
            if (System.Math.Abs(bet.Amount) > 0.1 && !BetAvailable(bet.Amount, bet.CellType))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Null gives 0; negative amounts reduce the sum.
    /// </summary>
    double GetTotalBetAmount(BaccaratBetInfo[] _Bets)
    {
        if (_Bets == null) return 0;
        double amount = 0;
        for (int i = 0; i < _Bets.Length; ++i)
        {
            amount += _Bets[i].Amount;
        }

        return amount;
    }

    /// <summary>
    /// A spectating session cannot bet; otherwise betting is allowed only while the table round is
    /// Bets.
    /// </summary>
    public bool CanMakeBets()
    {
        if(ExtensionUINode.IsNotNULL(m_Table)
            && m_Table.Session != null
            && m_Table.Session.Spectate)
        {
            return false;
        }
        return (this.m_Table.Session.Table as BaccaratTableInfo).Round == BaccaratTableInfo.RoundType.Bets;
    }

    /// <summary>
    /// Returns 0 when the player's DAmount cannot cover the category minimum, otherwise that
    /// minimum.
    /// </summary>
    public double MinBetValue()
    {
        double minBet = GetTableInfo().Category.Bets.Min;
        if (m_Info.DAmount < minBet)
        {
            return 0;
        }
        return minBet;
    }

    public double MaxBetValue()
    {
        double maxBetTotal = GetTableInfo().Category.Total;
        // Capped by both the table's total limit and the player's DAmount.
        return System.Math.Min(maxBetTotal, m_Info.DAmount);
    }

    #region Interface

    public override void Initialize(Table _Table, PlayerInfo _Info, bool _Created)
    {
        PlayerHasNotActions = true;
        base.Initialize(_Table, _Info, _Created);
        // The seat is shown during the Bets, Decision, Deal and Results rounds; the second
        // argument is true only during Bets. Players are rebased only when joining in the Bets
        // round.
        if ((this.m_Table.Session.Table as BaccaratTableInfo).Round == BaccaratTableInfo.RoundType.Bets ||
            (this.m_Table.Session.Table as BaccaratTableInfo).Round == BaccaratTableInfo.RoundType.Decision ||
            (this.m_Table.Session.Table as BaccaratTableInfo).Round == BaccaratTableInfo.RoundType.Deal ||
            (this.m_Table.Session.Table as BaccaratTableInfo).Round == BaccaratTableInfo.RoundType.Results)
        {
            m_Table.ShowPlace(this,
                              (this.m_Table.Session.Table as BaccaratTableInfo).Round ==
                              BaccaratTableInfo.RoundType.Bets);
        }
        if ((this.m_Table.Session.Table as BaccaratTableInfo).Round == BaccaratTableInfo.RoundType.Bets)
        {
            m_Table.GUIPlayersAnim.RebasePlayers(null, null, null, false);
        }

        UpdateControlBar();
    }

    #endregion

    public override void Unitialize()
    {
        // After base teardown the camera switches to spectating, and the control bar is refreshed
        // with RoundType.None.
        base.Unitialize();
        m_Table.GUICamera.Spectate();
        UpdateControlBar(true);
    }

    /// <summary>
    /// Sends the complete per-cell amounts, not a difference. Each amount is cast to ulong, so
    /// fractional parts are dropped, and a cell missing from Bets is sent as 0.
    /// </summary>
    public void SendBets(bool _Confirm)
    {
        List<BaccaratBetInfo> betList = new List<BaccaratBetInfo>();
        ulong PlayerValue = 0;
        ulong BankValue   = 0;
        ulong TieValue    = 0;
        ulong PlayerPair  = 0;
        ulong BankPair    = 0;
        
        if (m_Info.Bets != null) 
        {
            for (int i = 0; i < m_Info.Bets.Length; ++i) 
            {
                var bet = m_Info.Bets[i];
                betList.Add(bet.Clone());
                switch (bet.CellType) 
                {
                    case BccCellType.BANK       : BankValue   = (ulong)bet.Amount; break;
                    case BccCellType.BANKPAIR   : BankPair    = (ulong)bet.Amount; break;
                    case BccCellType.PLAYER     : PlayerValue = (ulong)bet.Amount; break;
                    case BccCellType.PLAYERPAIR : PlayerPair  = (ulong)bet.Amount; break;
                    case BccCellType.TIE        : TieValue    = (ulong)bet.Amount; break;
                }
            }
            
            // hasBets is only computed when confirming, so unconfirmed sends never replace
            // m_LastBets; confirming with all cells at zero keeps the previous last bets.
            bool hasBets = false;
            if (_Confirm) 
            {
                for (int i = 0; i < betList.Count; i++) 
                {
                    if (betList[i].Amount > 0) 
                    {
                        hasBets = true;
                        break;
                    }
                }
            }

            if (hasBets) 
            {
                m_LastBets = betList.ToArray();
            } 
        }
        
        if (GameClient.instance != null) 
        {
            GameClient.instance.Send(new Network.Packets.BaccaratCreateBet(m_Table.Session.Table.ID,
                                                                          m_DealID,
                                                                          PlayerValue,
                                                                          BankValue,
                                                                          TieValue,
                                                                          PlayerPair,
                                                                          BankPair,
                                                                          _Confirm));
        }

        // Clearing the actions to None and running CheckControlState at once hides the bet control
        // without waiting for the next frame. It also makes BetActionAvailable false, which stops
        // UpdateHandAction from confirming again.
        if (_Confirm)
        {
            this.SetActions(m_DealID, BaccaratPlayerAction.None, 0f, 0f);

            CheckControlState();

            m_Table.Miscellaneous.ShowStackValue(this);
            SetConfirm(true);
        }
    }

    public bool ConfirmBetAvailable()
    {
        return (m_Actions & BaccaratPlayerAction.Bet) != 0;
    }

    /// <summary>
    /// Bets is indexed by the cell enum value, so its entries must follow BccCellType order.
    /// Amounts below 0.1 count as an empty cell, and the removal is applied without animation.
    /// </summary>
    public void ClearBet(BccCellType _Cell)
    {
        double bet = m_Info.Bets[(int)_Cell].Amount;
        if (System.Math.Abs(bet) < 0.1) return;

        BaccaratBetInfo[] bets = new BaccaratBetInfo[1];
        bets[0] = new BaccaratBetInfo(_Cell, -bet);
        CreateBet(bets, true);
    }

    public void CreateBet(double _Bet, List<ChipType> _SpecificTypes, BccCellType _CellType, IChipFrom _ChipFrom, IChipTo _ChipTo, bool _Instant = false, System.Action _OnStart = null, System.Action _OnFinish = null)
    {
        // Amounts whose magnitude is under 0.1 are treated as no bet.
        if (System.Math.Abs(_Bet) < 0.1) return;

        BaccaratBetInfo[] bets = new BaccaratBetInfo[1];
        bets[0] = new BaccaratBetInfo(_CellType, _Bet);
        CreateBet(bets, _Instant);
    }

    /// <summary>
    /// Each non-negligible difference may be shrunk by BetAvailable; only the accepted part moves
    /// from DAmount and Money into Amount, the cell and TotalBet. Example: a cell holding 100 with
    /// a cell max of 150 and a request of +80 accepts 50, so the cell becomes 150. Changed cells
    /// are passed on to the dealer animation.
    /// </summary>
    public void CreateBet(BaccaratBetInfo[] _BetDiff, bool _Instant)
    {
        List<BccCellType> ignoreCells = new List<BccCellType>();
        for (int i = 0; i < _BetDiff.Length; i++)
        {
            BaccaratBetInfo betDiff = _BetDiff[i];
            if (System.Math.Abs(betDiff.Amount) < 0.1) continue;

            BaccaratCell cell = m_Table.GUITabloControl.GetCell(betDiff.CellType, PlaceIndex);
            double betAvailable;
            if (BetAvailable(betDiff.Amount, betDiff.CellType, out betAvailable))
            {
                double total = GetCellBets(cell) + betAvailable;
                int cellIndex = (int)betDiff.CellType;
                m_Info.Amount += betAvailable;
                m_Info.DAmount -= betAvailable;
                Money -= betAvailable;
                m_Info.Bets[cellIndex].Amount = total;
                m_Info.TotalBet += betAvailable;
                ignoreCells.Add(betDiff.CellType);
            }
        }

        // The full state is sent unconfirmed even when no difference was accepted.
        SendBets(false);
        m_Table.DealerAnimator.UpdateBet(this, ignoreCells, _Instant);
    }

    /// <summary>
    /// Общие ставки.
    /// </summary>
    public bool TotalBetAvailable(double _Bet)
    {
        // Checks run in order: wallet (DAmount), then the table total, then a minimum taken from
        // the first chip value. With Chips[0] = 10 and TotalBet 0, a bet of 5 is rejected.
        double maxTotal = GetTableInfo().Category.Total;
        double minBet = GetTableInfo().Category.Chips[0];
        double newBet = m_Info.TotalBet + _Bet;

        if (_Bet > m_Info.DAmount)// Если ставка больше имеющегося кол-ва денег
            return false;

        if (newBet > maxTotal) // Если при новой ставке будет привышен лимит опций
            return false;

        // A removal that brings the total to zero is allowed below the minimum: TotalBet 30 with a
        // bet of -30 passes.
        var isBetRemove = _Bet < 0 && Mathf.Approximately(0f, (float)newBet);
        if (newBet < minBet && !isBetRemove)        // Если при новой ставке будет меньше допустимого минимума
            return false;

        return true;
    }

    public bool BetAvailable(double _Bet, BccCellType _CellType)
    {
        double lBet;
        bool result = BetAvailable(_Bet, _CellType, out lBet);
        // True only when the whole requested amount is accepted, within 0.1.
        return result && System.Math.Abs(lBet - _Bet) < 0.1;
    }

    public bool BetAvailable(double _Bet, BccCellType _CellType, out double _AvailableBet)
    {
        string error;
        return BetAvailable(_Bet, _CellType, out _AvailableBet, out error);
    }

    public bool BetAvailable(double _Bet, BccCellType _CellType, out double _AvailableBet, out string _Error)
    {
        _Error = string.Empty;
        _AvailableBet = 0;
        // For an incompatible cell, the first positive cell that conflicts is looked up. If none
        // is found, the generic player error is set; if it is BANK, the banker error is set; any
        // other conflicting cell leaves the error empty.
        if (!m_Info.IsCompatible(_CellType))
        {
            BccCellType incompatibleCellType = BccCellType.UNKNOWN;
            for (int i = 0; i < m_Info.Bets.Length; ++i)
            {
                var bet = m_Info.Bets[i];
                if ((bet.Amount > 0) && !BaccaratPlayerInfo.IsCompatible(bet.CellType, _CellType))
                {
                    incompatibleCellType = bet.CellType;
                    break;
                }
            }

            if (incompatibleCellType == BccCellType.UNKNOWN)
            {
                _Error = Language.Get("BACCARAT_INCOMPATIBLE_CELLS_PLAYER_ERROR");
            }
            else
            {
                if (incompatibleCellType == BccCellType.BANK)
                {
                    _Error = Language.Get("BACCARAT_INCOMPATIBLE_CELLS_BANKER_ERROR");  
                }
            }
            return false;
        }
        
        double cellBet = GetCellBets(_CellType);
        // Removal is clamped so the cell never goes below zero: with the cell at 30, a bet of -50
        // yields -30. Removal always succeeds.
        if (_Bet < 0) // ClearBets
        {
            if ((cellBet + _Bet) >= 0)
            {
                _AvailableBet = _Bet;
            }
            else
            {
                _AvailableBet = -cellBet;
            }
            return true;
        }
        
        // Cell available bets
        double cellMaxBet = GetTableInfo().Category.Bets.Max;
        double cellMinBet = GetTableInfo().Category.Bets.Min;
        
        // The per-cell minimum applies to the resulting cell amount and gives no error text: with
        // a minimum of 10 and an empty cell, a bet of 5 fails.
        if (cellBet + _Bet < cellMinBet)
            return false;
        
        // The accepted amount is the smallest of the request, the table total left, DAmount and
        // the cell room left, floored at 0. With total 500, TotalBet 450, DAmount 1000, cell max
        // 200 and cell 100, a request of 80 yields min(80, 50) = 50.
        double totalAvailable = System.Math.Min(GetTableInfo().Category.Total - m_Info.TotalBet, m_Info.DAmount);
        // Учитываем лимит ячейки
        totalAvailable = System.Math.Min(cellMaxBet - cellBet, totalAvailable);

        _AvailableBet = System.Math.Min(_Bet, totalAvailable);
        _AvailableBet = System.Math.Max(_AvailableBet, 0);

        // The checks run in sequence, so later ones win: a full table total clears the money
        // message, and a full cell shows the cell-max message.
        if (_AvailableBet < 0.01)
        {
            if (System.Math.Abs(m_Info.DAmount) < 0.01)
            {
                _Error = Language.Get("BACCARAT_NOT_ENOUGHT_MONEY_ERROR");
            }
            if (System.Math.Abs(GetTableInfo().Category.Total - m_Info.TotalBet) < 0.01)
            {
                _Error = string.Empty;
            }
            if (System.Math.Abs(cellMaxBet - cellBet) < 0.01)
            {
                _Error = Utility.StringFormat(Language.Get("BACCARAT_MAX_CELL_BET_ERROR"), Utility.ToDisplayCurrencyString(cellMaxBet));
            }
        }
        return _AvailableBet > 0;
    }

    public double GetCellBets(BaccaratCell _Cell)
    {
        return GetCellBets(_Cell.CellType);
    }

    public double GetCellBets(BccCellType _Cell)
    {
        return m_Info.Bets[(int)_Cell].Amount;
    }
    #region Protected
    
    protected override void Update()
    {
        base.Update();

        // Runs every frame, but CheckControlState only touches the UI when the round or actions
        // have changed.
        CheckControlState();
    }

    protected override void DisableHandAction(BaccaratPlayerAction _Action)
    {
        // When an action is disabled, the current drag is reset, the tutorial is hidden and any
        // pending alert is cancelled.
        base.DisableHandAction(_Action);

        m_Table.GUITabloControl.ResetDrag();
        m_Table.HideTutorial();
        this.CancelInvoke("InvokeAlert");
    }

    public override void PlayChipsComeSound()
    {
        m_Table.SoundStore.ChipsComeSound();
    }

    public override void PlayWinSound()
    {
        m_Table.SoundStore.SimpleWinSound();
    }
    
    protected override void EnableHandAction(BaccaratPlayerAction _Action, float _Timeout, float _Countdown)
    {
        base.EnableHandAction(_Action, _Timeout, _Countdown);
        m_Table.ShowTutorial(this);
        if (_Timeout > 0f && _Countdown > 0f)
        {
            // Cancelling first keeps a single alert pending. If the countdown is already at or
            // below half the timeout, no alert is scheduled.
            this.CancelInvoke("InvokeAlert");
            if (_Countdown > _Timeout * VIBRATE_PERCENT_TIMEOUT)
            {
                this.Invoke("InvokeAlert", _Countdown - _Timeout * VIBRATE_PERCENT_TIMEOUT);
            }
            MultiviewManager.Instance.WarningViewSlot(m_Table);
        }
    }

    void InvokeAlert()
    {
        // The alert is skipped if the player has left the game, and vibration follows the account
        // setting.
        if (!this.InGame()) return;

        m_Table.SoundStore.PlaySfx2D("PlayerTurn");

        if (Account.instance.EnableVibration)
        {
            Handheld.Vibrate();
        }
    }

    protected override void UpdateHandAction(float _Countdown)
    {
        base.UpdateHandAction(_Countdown);

        // Auto-confirms in the last second, only when betting is still allowed, bets exist, the
        // bets are unconfirmed and the player is in the game.
        if (_Countdown < ConfirmTimeout && BetActionAvailable() && !m_Info.Confirmed && 
            m_Info.TotalBet > 0 && this.InGame())
        {
            SendBets(true);
        }
    }

    #endregion

    BaccaratTableInfo GetTableInfo()
    {
        return m_Table.Session.Table as BaccaratTableInfo;
    }

    void CheckControlState()
    {
        BaccaratTableInfo.RoundType curRound = GetTableInfo().Round;

        // UI work happens only when the round or the action set differs from what was last seen;
        // the bet control is shown only in the Bets round with the Bet action allowed.
        if (m_PrevRound != curRound || m_PrevAction != m_Actions)
        {
            m_PrevRound = curRound;
            m_PrevAction = m_Actions;
            if (m_PrevRound == BaccaratTableInfo.RoundType.Bets && (BetActionAvailable()))
            {
                m_Table.ShowBetControl();
            }
            else
            {
                m_Table.HideBetControl();
            }

            UpdateControlBar();
        }
    }

    void UpdateControlBar(bool _Hide = false)
    {
        // Hiding passes RoundType.None instead of the table's current round.
        BaccaratTableInfo.RoundType round = _Hide ? BaccaratTableInfo.RoundType.None :
            GetTableInfo().Round;

        m_Table.ControlBar.UpdateActions(m_Actions, this, round);
    }
}
