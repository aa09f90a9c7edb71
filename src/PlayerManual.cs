/*
 * Runs the local human player at a roulette table. It turns touch select, drag and swipe events
 * into bets, keeps the bets of the current spin in order, sends create, cancel and confirm packets
 * to the server, and moves the camera between perspective and orthogonal views. Initialize
 * connects the player to the Roulette table and its GUI bars. BeginPlay resets the per-spin state
 * and schedules a turn alert. Drag and Process build a short touch history that Select reads when
 * a touch is released. EndPlay merges the history into one total per cell, sends the confirmation
 * and keeps a copy for RepeatAllBets. A bet is checked against the history, the cell min/max, the
 * table category total and the player's money.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class PlayerManual : PlayerRoulette, IControl
{
    #region Members
    #region Constants
    /// <summary>
    /// Share of the remaining round time after which InvokeAlert fires. With 60 seconds left, the
    /// alert comes after 30 seconds.
    /// </summary>
    private const float ALERT_PERCENT_TIMEOUT = 0.5f;
    /// <summary>
    /// DeferAlert only schedules an alert when the computed remaining time is more than this many
    /// seconds.
    /// </summary>
    private const float MIN_TIMEOUT_FOR_ALERT = 30;

    /// <summary>
    /// PlayerPrefs key behind StartViewMode; the ViewMode is stored as its int value.
    /// </summary>
    public const string START_VIEW_MODE_KEY = "start_view_mode_bets_key";

    /// <summary>
    /// Used at the end of Drag: a drag request that passes the inertion distance within this many
    /// seconds of touch down, without producing a dragged chip, is dropped.
    /// </summary>
    private const float DRAG_CHIP_DELAY = 0.1f;
    /// <summary>
    /// Select looks for a touch-history entry recorded about this long before release (plus or
    /// minus 0.03 s), so the bet lands on the cell under the finger just before lifting.
    /// </summary>
    private const float SELECT_CELL_TIME_OFFSET = 0.1f;
    /// <summary>
    /// Pixel radius for that lookup; it is compared squared, so any entry within 25 square pixels
    /// of the release point matches.
    /// </summary>
    private const float SELECT_CELL_POS_OFFSET = 5;
    #endregion

    #region Fields
    /// <summary>
    /// ViewMode.None makes CanMakeBets return false. Initialize sets None and EndPlay sets it
    /// again, so betting is possible only between BeginPlay and EndPlay.
    /// </summary>
    private ViewMode m_ViewMode = ViewMode.Perspective;

    /// <summary>
    /// Bets of the current spin, in the order they were placed. GetCellBets sums it, ClearLastBet
    /// pops from its end, and a dragged chip removes its entry by index. Several entries may belong
    /// to the same cell.
    /// </summary>
    private List<BetInfo2> m_History = new List<BetInfo2>();
    /// <summary>
    /// Copy of m_History taken in EndPlay. It stays null until the first EndPlay, and RepeatIsValid
    /// checks it.
    /// </summary>
    private List<BetInfo2> m_PrevBets = null;
    /// <summary>
    /// TotalBet at the same EndPlay. RepeatAllBets requires Money to be at least this value.
    /// </summary>
    private double m_PrevCost;
    /// <summary>
    /// Recent cells touched, added by Drag, refreshed each frame by Process() and cleared at the
    /// end of Select.
    /// </summary>
    private List<TouchCellInfo> m_TouchHistory = new List<TouchCellInfo>();

    private Roulette m_Roulette;

    private GUIControlBar m_ControlBar = null;

    private GameObject m_LastOveredButton = null;

    /// <summary>
    /// Time of the last user action, on the same clock as m_CurrTime. Process(float) measures idle
    /// time as the difference between the two.
    /// </summary>
    private float m_LastActionTime;

    private float m_CurrTime;

    /// <summary>
    /// True until the first BeginPlay, which picks the start view on that call.
    /// </summary>
    private bool m_FirstBegin = true;

    /// <summary>
    /// Screen point and time of touch down. Drag measures the drag distance from this point, and
    /// the time is checked against DRAG_CHIP_DELAY.
    /// </summary>
    private Vector2 m_TouchDownPoint;

    private float m_TouchDownTime;

    /// <summary>
    /// A pending chip drag. A null Cell inside the request means a new chip from the control bar
    /// rather than a bet lifted off the table.
    /// </summary>
    private DragChipRequest m_DragChipRequest = null;

    /// <summary>
    /// Set by BeginPlay and cleared by EndPlay. On rounds after the first, BeginPlay switches to
    /// perspective only when this flag is false.
    /// </summary>
    private bool m_BeginPlayCalled = false;

    /// <summary>
    /// Stops the spin button animation from restarting until OnUserAction clears this flag.
    /// </summary>
    private bool m_SpinAnimationShown = false;
    #endregion
    #endregion

    #region Properties            
    /// <summary>
    /// Drag threshold of 2% of screen width, so 20 on a 1000-pixel-wide screen. Drag compares it
    /// with the finger distance scaled by UICamera.pixelSize.
    /// </summary>
    private float DragChipInertion
    {
        get
        {
            return 0.02f * UICamera.GetScreenWidth();
        }
    }

    /// <summary>
    /// Start view stored in PlayerPrefs; Perspective when nothing has been saved.
    /// </summary>
    public static ViewMode StartViewMode
    {
        get { return (ViewMode)PlayerPrefsController.GetInt(START_VIEW_MODE_KEY, (int)ViewMode.Perspective); }
        set { PlayerPrefsController.SetInt(START_VIEW_MODE_KEY, (int)value); }
    }

    /// <summary>
    /// True only on HD builds. Elsewhere every betting action first switches to the orthogonal
    /// view.
    /// </summary>
    public static bool CanMakeBetsInPerspective
    {
        get
        {
            return AppConfig.IS_HD;
        }
    }
    #endregion

    #region PlayerRoulette implementation           

    #region Properties
    public override PlayerType Type
    {
        get { return PlayerType.Manual; }
    }

    public override PlayerInfo Info
    {
        get { return m_Info; }
    }

    public override string Name
    {
        get { return m_Info.Nick; }
    }

    public override Texture Avatar
    {
        get;
        set;
    }

    public override double LastWin
    {
        get;
        set;
    }

    public override bool Leave
    {
        get;
        set;
    }

    public override int ChipColor
    {
        get;
        set;
    }

    public override int PlaceIndex
    {
        get;
        set;
    }

    public override bool BetsConfirmed
    {
        get;
        set;
    }

    public override Gift Gift
    {
        get;
        set;
    }

    public bool DisplayWin
    {
        get;
        set;
    }
    #endregion

    #region Methods
    /// <summary>
    /// Binds the player to the table and its GUI. It sets PlaceIndex to -1, takes BetsConfirmed
    /// from the server's player info and sets the view to None, so betting stays off until
    /// BeginPlay.
    /// </summary>
    public override void Initialize(Table _Table, PlayerInfo _Info, bool _Created)
    {
        base.Initialize(_Table, _Info, _Created);

        m_Info = _Info;

        m_Roulette = (Roulette)_Table;
        m_ControlBar = m_Roulette.GUIControlBar;
        PlaceIndex = -1;
        // A player who joins after already confirming this spin keeps BetsConfirmed true, so
        // CanMakeBets stays false.
        BetsConfirmed = ((RoulettePlayerInfo)_Info).Confirmed;
        m_ViewMode = ViewMode.None;
        Gift = _Info.Gift;
        DisplayWin = false;

        m_Roulette.GUIInfoBar.Player = this;
        m_Roulette.GUIControlBar.Player = this;

        Leave = false;

        m_Roulette.GUIPlayersAnim.RegisterPlayer(this);

        GUIChatView chatView;
        // HD creates a chat view owned by this player under the message root; other builds create
        // a self chat view keyed by the account ID.
        if (AppConfig.IS_HD)
        {
            chatView = GUIPlayerChatView.Instantiate(m_Roulette.UIRootForMessage, m_Roulette, this);
        }
        else
        {
            chatView = GUISelfChatView.Instantiate(m_Roulette, Account.instance.ID);
        }
        ChatView = chatView;

        GetTray().Refresh(this, true);

        // Without perspective betting, the spin button animation is started when a change to
        // perspective view finishes, rather than from Process.
        if (!CanMakeBetsInPerspective)
        {
            m_Roulette.TableAnimator.FinishChangeView += TableAnimator_OnFinishChangeView;
        }
    }

    /// <summary>
    /// Undoes Initialize. It fades the tray, detaches the GUI bars, removes this player's chips and
    /// chat view, returns the camera from orthogonal and cancels the pending alert.
    /// </summary>
    public override void Unitialize()
    {
        GetTray().FadeOut();

        m_Roulette.GUIInfoBar.Player = null;
        m_Roulette.GUIControlBar.Player = null;
        Leave = true;
        m_Roulette.GUIPlayersAnim.UnregisterPlayer(this);
        m_Roulette.ChipAnimator.RemoveChipsForPlayer(this);

        SwitchToViewFromOrto();
        if (ChatView.IsNotNULL())
        {
            ChatView.Remove();
        }

        CancelDeferredAlert();

        // Removing a handler that was never added is a no-op for C# events, so this unsubscribe is
        // harmless on HD builds.
        m_Roulette.TableAnimator.FinishChangeView -= TableAnimator_OnFinishChangeView;
    }

    /// <summary>
    /// Starts a betting round. It selects the start view on the first call, resets the idle timers
    /// and history, clears BetsConfirmed and schedules the turn alert.
    /// </summary>
    public override void BeginPlay()
    {
        if (m_FirstBegin)
        {
            InitStartView();
        }
        // On later rounds the view is reset to perspective only when EndPlay ran since the
        // previous BeginPlay. A second BeginPlay in the same round leaves the current view as it
        // is.
        if (!m_FirstBegin && !m_BeginPlayCalled)
        {
            SwitchView(ViewMode.Perspective);
        }

        m_LastActionTime = 0;
        m_CurrTime = 0;
        // Cells are scaled while betting is open; EndPlay turns this off.
        m_Roulette.ScaleCells = true;
        m_History.Clear();
        BetsConfirmed = false;
        DisplayWin = false;
        m_FirstBegin = false;
        m_BeginPlayCalled = true;
        m_Roulette.GUIControlBar.ShowOpponentsChips(true);
        DeferAlert();

        MultiviewManager.Instance.WarningViewSlot(m_Roulette);
    }

    public override void OnRepeatChip(params BetInfo2[] _Bets) { }

    /// <summary>
    /// Closes betting for the spin. It snapshots the history for repeat, sends the merged bets to
    /// the server, clears the highlight and drag state, and marks the bets confirmed. Nothing is
    /// sent when CanMakeBets is already false.
    /// </summary>
    public override void EndPlay()
    {
        base.EndPlay();
        m_BeginPlayCalled = false;

        if (!CanMakeBets())
        {
            return;
        }

        // The snapshot must be taken before SwitchView(None). After that call CanMakeBets is
        // false, and any later EndPlay call returns early.
        m_PrevBets = new List<BetInfo2>(m_History);
        m_PrevCost = TotalBet;
        SwitchView(ViewMode.None);

        List<RouletteBetInfo> betList = new List<RouletteBetInfo>();

        // Entries for the same cell hash are summed into one amount per cell. Bets of 10 and 25 on
        // the same split become one RouletteBetInfo of 35.
        var accumulativePerCellBet = new Dictionary<ulong, double>();
        foreach (BetInfo2 bet in m_History)
        {
            if (!accumulativePerCellBet.ContainsKey(bet.Cell.Hash))
            {
                accumulativePerCellBet[bet.Cell.Hash] = 0;
            }

            accumulativePerCellBet[bet.Cell.Hash] += bet.Amount;
        }

        foreach (var cell in accumulativePerCellBet)
        {
            betList.Add(new RouletteBetInfo() { Amount = cell.Value, Cells = m_Roulette.FindCellByTypes(cell.Key).Types });
        }

        // A table ID of ulong.MaxValue is never sent to; the same guard appears on every packet
        // this class sends.
        if(m_Roulette.Session.Table.ID != ulong.MaxValue)
        {
            GameClient.instance.Send(new Network.Packets.ConfirmBets(m_Roulette.Session.Table.ID, m_Roulette.SpinID, betList.ToArray(), m_Roulette.Session.IsSingle, () =>
            {
                // Unity's overloaded equality makes a destroyed player compare equal to null, so
                // the callback does nothing after the object is gone.
                if (this == null)
                {
                    return;
                }

                // The callback passed with the packet shows an error dialog and logs it whenever
                // the confirmed list was not empty.
                if (betList.Count != 0)
                {
                    UIDialogText.Instantiate("RESET_ALL_BETS", Language.Get("ERROR"), Language.Get("ERROR_RESET_ALL_BETS"), true, UIDialog.BehaviourType.Nothing, false);
                    StatisticManager.LogErrorMessage("RESET_ALL_BETS");
                }
            }));
        }

        ResetDraggedChip();
        SetSpelledCells(null);
        SetSpelledAnonce(null);
        m_Roulette.ScaleCells = false;
        m_Roulette.VisibleChipStackPlace.Reset();
        BetsConfirmed = true;

        // The turn alert is no longer needed once bets are confirmed.
        CancelDeferredAlert();

        if (m_ControlBar.IsNotNULL())
        {
            m_ControlBar.StopSpinButtonAnimation();
            m_SpinAnimationShown = false;
        }
    }

    /// <summary>
    /// Runs the idle check each frame. After more than 5 seconds without user action, with this
    /// player's chip stack visible and no help, tutorial or dragged chip, it returns the camera to
    /// perspective. On HD builds it also starts the spin button animation once if there are bets.
    /// </summary>
    public override void Process(float _Time)
    {
        m_CurrTime = _Time;
        if (m_Roulette.VisibleChipStackPlace.IsVisible(PlaceIndex) &&
            (m_CurrTime - m_LastActionTime > 5) &&
            !m_Roulette.HelpIsOpened && !m_Roulette.TutorialMode &&
            GUIDraggedChip.instance.IsNULL())
        {
            if (m_ViewMode == ViewMode.Orthogonal)
            {
                SwitchView(ViewMode.Perspective);
            }
            // This branch runs only on HD builds; other builds start the animation from
            // TableAnimator_OnFinishChangeView.
            if (m_History.Any() && !m_SpinAnimationShown && CanMakeBetsInPerspective && CanMakeBets())
            {
                if (m_ControlBar.IsNotNULL())
                {
                    m_ControlBar.AnimateSpinButton();
                }
                m_SpinAnimationShown = true;
            }
        }
    }

    /// <summary>
    /// On builds without perspective betting, this is where the spin button starts animating. It
    /// runs only when a change to perspective finishes and the same idle conditions as in Process
    /// hold.
    /// </summary>
    private void TableAnimator_OnFinishChangeView(Enum _Enum)
    {
        if ((ViewMode)_Enum == ViewMode.Perspective)
        {
            if (!CanMakeBetsInPerspective && CanMakeBets() &&
                m_Roulette.VisibleChipStackPlace.IsVisible(PlaceIndex) && 
                !m_Roulette.HelpIsOpened && !m_Roulette.TutorialMode && 
                GUIDraggedChip.instance.IsNULL() && 
                m_History.Any() && !m_SpinAnimationShown)
            {
                if (m_ControlBar.IsNotNULL())
                {
                    m_ControlBar.AnimateSpinButton();
                }
                m_SpinAnimationShown = true;
            }
        }
    }

    /// <summary>
    /// Any user action resets the idle timer and allows the spin button animation again. SwitchView
    /// also calls it.
    /// </summary>
    private void OnUserAction()
    {
        m_LastActionTime = m_CurrTime;
        m_SpinAnimationShown = false;
    }

    /// <summary>
    /// Opens the in-game chip purchase dialog. On confirm it stores the auto-rebuy choice on the
    /// session, sends a pay-in packet and shows an info dialog; cancel does nothing.
    /// </summary>
    private void ShowAddChipsDialog()
    {
        UIDialogChipsBuyInGame.Instantiate(m_Roulette, m_Roulette.Session.Table, this, (_Amount, _AutoRebuyEnabled) =>
        {
            m_Roulette.Session.AutoRebuyEnabled = _AutoRebuyEnabled;
            GameClient.instance.Send(new Network.Packets.RoulettePayInTable(m_Roulette.Session.Table.ID, _Amount, _AutoRebuyEnabled));
            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("GENERAL_INFO"), Language.Get("DIALOG_CHIPS_ADDINGAME_INFO"), true, UIDialog.BehaviourType.HideIfHidden, true);
        }, () =>
        {
        }, m_Roulette.Session.AutoRebuyEnabled);
    }

    /// <summary>
    /// Multiplayer only. Cancelling first keeps a single pending alert. With Duration 60 and
    /// Timeout 10 the difference is 50, which is above 30, so InvokeAlert runs 25 seconds later.
    /// </summary>
    private void DeferAlert()
    {
        if (!m_Roulette.Session.IsSingle)
        {
            var timeout = m_Roulette.Timer.Duration - m_Roulette.Timer.Timeout;
            if (timeout > MIN_TIMEOUT_FOR_ALERT)
            {
                CancelInvoke("InvokeAlert");
                // Invoke finds the method by name, so this string must match InvokeAlert.
                Invoke("InvokeAlert", timeout * ALERT_PERCENT_TIMEOUT);
            }
        }
    }

    private void CancelDeferredAlert()
    {
        if (!m_Roulette.Session.IsSingle)
        {
            CancelInvoke("InvokeAlert");
        }
    }

    /// <summary>
    /// Plays the turn sound, and vibrates if enabled, only while the player is still in the game.
    /// </summary>
    private void InvokeAlert()
    {
        if (!PlayerBaseExtension.InGame(this))
        {
            return;
        }

        m_Roulette.SoundStore.PlaySfx2D("PlayerTurn");
        if (Account.instance.EnableVibration)
        {
            Handheld.Vibrate();
        }
    }

    /// <summary>
    /// Removes the dragged chip widget, if any, and forgets the pending drag request.
    /// </summary>
    private void ResetDraggedChip()
    {
        if (GUIDraggedChip.instance.IsNotNULL())
        {
            GUIDraggedChip.instance.Remove();
        }
        m_DragChipRequest = null;
    }
    #endregion
    #endregion

    #region GUIPlayer implementation

    #region Methods
    /// <summary>
    /// Passing null clears the highlighted cells.
    /// </summary>
    private void SetSpelledCells(Cell[] _Cells)
    {
        m_Roulette.Tablo.SetActiveCells(_Cells, true);
    }

    private void SetSpelledAnonce(Anonce _Anonce)
    {
        m_Roulette.Tablo.ActiveAnonce = _Anonce;
    }

    /// <summary>
    /// Places an announced (multi-cell) bet with the selected chip. On failure it plays a sound,
    /// then opens the buy-in dialog for lack of money or shows the tutorial error for other codes.
    /// _ID is used only for statistics.
    /// </summary>
    private void CteateBetsWithSelectedChipType(string _ID, Cell[] _Cells, Vector3? _Source)
    {
        var chipCost = m_Roulette.GetChipCostByType(m_ControlBar.SelectedChipType);
        Roulette.BetErrorCode betError = IsAnonceBetValid(this, _Cells, chipCost);
        if (betError == Roulette.BetErrorCode.NONE)
        {
            CreateAnonceBet(_Cells, _Source);
            StatisticManager.LogMakeBetWithAnonce(_ID, chipCost, m_ControlBar.SelectedChipType);
        }
        else
        {
            CancelDeferredAlert();

            m_Roulette.SoundStore.PlaySfx2D("BetUnavaible");
            if (betError == Roulette.BetErrorCode.PLAYER_MONEY_LIMIT)
            {
                ShowAddChipsDialog();
            }
            else
            {
                // A null cell is safe here because IsAnonceBetValid never returns the cell min/max
                // codes, which are the only ones that read the cell in FixBetErrorAmount.
                m_Roulette.GUITutorial.ShowBetError(betError, FixBetErrorAmount(betError, null), chipCost, null);
            }
        }
    }

    /// <summary>
    /// Groups repeated cells and caps each group at the cell's remaining maximum. Chip 10, a cell
    /// listed twice, max 50 and 35 already placed: 20 is wanted, 15 fits and 5 is above the limit.
    /// The bets become entries of 10 and 5.
    /// </summary>
    private void CreateAnonceBet(Cell[] _Cells, Vector3? _Source)
    {
        var fullSum = m_Roulette.GetChipCostByType(m_ControlBar.SelectedChipType);

        List<BetInfo2> betInfoList = new List<BetInfo2>();

        var groups = _Cells.GroupBy(cell => cell);
        foreach (var group in groups)
        {
            Cell cell = group.Key;

            double currentBetAmount = GetCellBets(cell);
            double max = cell.BetMinMax.MaxBet;

            var groupChipsBet = fullSum * group.Count();

            double notExceededSum = max - currentBetAmount;
            notExceededSum = groupChipsBet <= notExceededSum ? groupChipsBet : notExceededSum;
            double aboveLimitBet = groupChipsBet - notExceededSum;
            // A cell already at or over its max is skipped entirely, with no animation and no bet.
            if (notExceededSum <= 0)
            {
                continue;
            }
            // The animation receives the part above the limit separately, while the allowed part
            // is the bet it shows.
            m_Roulette.ChipAnimator.PlayBetAnimation(this, _Source.HasValue ? _Source.Value : Vector3.zero, m_ControlBar.SelectedChipType, 0, !_Source.HasValue, 0.4f, true, aboveLimitBet, new BetInfo2(notExceededSum, cell));

            while (notExceededSum > 0)
            {
                betInfoList.Add(new BetInfo2(Math.Min(fullSum, notExceededSum), cell));
                notExceededSum -= fullSum;
            }
        }

        OnCreateBet(betInfoList);

        CancelDeferredAlert();
    }

    /// <summary>
    /// Adds chips on each cell without animation and reports each bet, but only if Money covers
    /// _Amount for every cell. An amount of zero or less is sent as a cancel instead of a create.
    /// </summary>
    private void CreateBet(long _Amount, Cell _FromCell, params Cell[] _Cells)
    {
        if (Money >= _Amount * _Cells.Length)
        {
            foreach (var cell in _Cells)
            {
                m_Roulette.GUITutorial.CheckAction(GUITutorial.TutorialAction.MAKE_BET);
                m_Roulette.ChipAnimator.AddChipsWithoutAnimation(this, cell, _Amount, true);
                var bet = new BetInfo2(_Amount, cell);
                if (bet.Amount > 0)
                {
                    if (RemoteConfig.RouletteBetsLogEnabled)
                    {
                        StatisticManager.LogRuletteBets(_Amount, _FromCell, cell);
                    }

                    OnBetCreated(bet);
                }
                else
                {
                    OnCancelBet(bet);
                }
            }
        }
        CancelDeferredAlert();
    }

    /// <summary>
    /// Returns how much of the chip's value can go on the cell, or 0 with an error code. The
    /// Unknown check uses the control bar's selection, while the cost comes from _ChipType, which
    /// may be a dragged chip's type.
    /// </summary>
    private double IsBetWithCurrentChipAvaibleForTheCell(Cell _Cell, ChipType _ChipType, out Roulette.BetErrorCode _Error)
    {
        if (m_ControlBar.SelectedChipType == ChipType.Unknown)
        {
            _Error = Roulette.BetErrorCode.UNKNOWN_CHIP;
            return 0;
        }

        var chipCost = m_Roulette.GetChipCostByType(_ChipType);
        var betAvaliableSum = GetAvaibleBet(this, _Cell, chipCost, out _Error);
        if (_Error != Roulette.BetErrorCode.NONE)
        {
            return 0;
        }

        _Error = Roulette.BetErrorCode.NONE;
        return betAvaliableSum;
    }
    #endregion
    #endregion

    #region IControl implementation
    public void NotifyExternalActionOccured()
    {
        OnUserAction();
    }
    
    /// <summary>
    /// Records a drag request. When asked, it also restarts the touch-down time and point from the
    /// event, so the inertion distance is measured from here.
    /// </summary>
    public void RequestDragChip(UIEvent _Event, Cell _SourcCell = null, bool _ResetTouchDownTime = false)
    {
        m_DragChipRequest = new DragChipRequest(_SourcCell);
        if (_ResetTouchDownTime)
        {
            m_TouchDownTime = Time.time;
            m_TouchDownPoint = UICamera.Camera.WorldToScreenPoint(_Event.Position);
        }
    }

    public ViewMode GetViewMode()
    {
        return m_ViewMode;
    }

    /// <summary>
    /// Betting is refused while spectating, in an idle round, after confirmation or while the view
    /// is None. The session checks are skipped when the table reference is null.
    /// </summary>
    public bool CanMakeBets()
    {
        if (ExtensionUINode.IsNotNULL(m_Roulette))
        {
            if
            (
                (m_Roulette.Session != null && m_Roulette.Session.Spectate) ||
                m_Roulette.IsIdleRound
            )
            {
                return false;
            }
        }
        return !BetsConfirmed && m_ViewMode != ViewMode.None;
    }

    public bool RepeatIsValid()
    {
        return m_PrevBets != null && m_PrevBets.Count > 0;
    }

    public void SwitchToViewFromOrto()
    {
        if (m_ViewMode == ViewMode.Orthogonal)
        {
            SwitchView(ViewMode.Perspective);
        }
    }

    public void SwitchToViewFromPerspective()
    {
        if (m_ViewMode == ViewMode.Perspective)
        {
            SwitchView(ViewMode.Orthogonal);
        }
    }

    #region Events handling            
    /// <summary>
    /// Handles touch release. It raycasts from the release point, presses buttons and places bets
    /// on an announced group or a single cell, or drops a dragged chip. The drag state and touch
    /// history are always cleared at the end.
    /// </summary>
    public void Select(UIEvent _Event)
    {
        if (!CanMakeBets())
        {
            return;
        }
        if (ExtensionUINode.IsNotNULL(m_Roulette) && m_Roulette.TutorialMode)
        {
            return;
        }
        OnUserAction();

        // The event position is in UI-camera world space. It is turned into a screen point and
        // then cast through the table's game camera.
        Vector2 screenPoint = UICamera.Camera.WorldToScreenPoint(_Event.Position);

        var ray = m_Roulette.GUICamera.Camera.ScreenPointToRay(screenPoint);
        var hitInfo = CollisionManager.Raycast(ray, Layers.GetFlags(m_Roulette.LayerCell, m_Roulette.LayerButton, m_Roulette.LayerAnonce), Layers.GetFlags(m_Roulette.ObjectsLayer));

        SetSpelledCells(null);
        SetSpelledAnonce(null);
        Cell cell = null;

        // A release always ends any hover state from Drag.
        if (m_LastOveredButton != null)
        {
            m_LastOveredButton.SendMessage("OutButton", _Event);
        }

        if (hitInfo != null)
        {
            if (hitInfo.Layer == m_Roulette.LayerButton)
            {
                hitInfo.Collision.SendMessage("ProcessButton", _Event);
            }
            else if(!m_Roulette.Session.Spectate)
            {
                if (hitInfo.Layer == m_Roulette.LayerCell)
                {
                    cell = hitInfo.Collision.GetComponent<Cell>();
                }
                else if (hitInfo.Layer == m_Roulette.LayerAnonce)
                {
                    Anonce anonce = hitInfo.Collision.GetComponent<Anonce>();
                    if (anonce != null && m_ViewMode == ViewMode.Perspective && !CanMakeBetsInPerspective)
                    {
                        SwitchView(ViewMode.Orthogonal);
                    }
                    if (anonce != null)
                    {
                        CteateBetsWithSelectedChipType(anonce.gameObject.name, anonce.Cells, anonce.transform.position);
                    }
                }
            }
        }

        if (cell != null && m_ViewMode == ViewMode.Perspective && !CanMakeBetsInPerspective)
        {
            SwitchView(ViewMode.Orthogonal);
        }
        if (cell != null)
        {
            // Example: release at t = 2.00 with an entry recorded at t = 1.91 gives |1.91 - 2.00 +
            // 0.1| = 0.01, below 0.03. If it is also within 5 pixels, that entry's cell is used.
            // This applies only when no chip is being dragged.
            TouchCellInfo touchInfo = m_TouchHistory.Find(_Info => Mathf.Abs(_Info.TouchTime - Time.time + SELECT_CELL_TIME_OFFSET) < 0.03f && (_Info.TouchPos - screenPoint).sqrMagnitude < SELECT_CELL_POS_OFFSET * SELECT_CELL_POS_OFFSET);
            
            if (touchInfo != null && GUIDraggedChip.instance.IsNULL())
            {
                cell = touchInfo.MajorCell;
            }

            Roulette.BetErrorCode error;
            // A dragged chip keeps its own type; otherwise the control bar selection is used.
            var chipType = GUIDraggedChip.instance.IsNotNULL() ? GUIDraggedChip.instance.ChipType : m_ControlBar.SelectedChipType;
            double betSum = IsBetWithCurrentChipAvaibleForTheCell(cell, chipType, out error);

            if (GUIDraggedChip.instance.IsNotNULL())
            {
                // Moving an existing bet: the old one is cancelled and removed from history at its
                // index. Its Amount is negative, as set up in Drag, so for a 25 chip TotalBet
                // drops by 25 and Money rises by 25.
                if (GUIDraggedChip.instance.Bet.Cell != null)
                {
                    OnCancelBet(new BetInfo2((long)GUIDraggedChip.instance.Bet.Amount, GUIDraggedChip.instance.Bet.Cell));
                    m_History.RemoveAt(GUIDraggedChip.instance.BetIndex);

                    TotalBet += GUIDraggedChip.instance.Bet.Amount;
                    Money -= GUIDraggedChip.instance.Bet.Amount;
                }
            }
            if (error == Roulette.BetErrorCode.NONE)
            {
                Cell fromCell = null;
                if (GUIDraggedChip.instance.IsNotNULL())
                {
                    fromCell = GUIDraggedChip.instance.Bet.Cell;
                }
                CreateBet((long)betSum, fromCell, cell);

                // If less than a full chip could be placed, the rest is animated back as change.
                // Chip 100 on a cell with 60 of room places 60 and returns 40.
                var delta = m_Roulette.GetChipCostByType(chipType) - betSum;
                if (delta > 0 && Money > betSum)
                {
                    m_Roulette.ChipAnimator.PlayChangeAnimation(this, delta, cell, true, Vector3.zero);
                }

                StatisticManager.LogMakeBetWithChip(Cell.GetHashForCellTypes(cell.Types).ToString(), m_Roulette.GetChipCostByType(chipType), chipType);
            }
            else
            {
                m_Roulette.SoundStore.PlaySfx2D("BetUnavaible");

                if (error == Roulette.BetErrorCode.PLAYER_MONEY_LIMIT)
                {
                    ShowAddChipsDialog();
                }
                else
                {
                    m_Roulette.GUITutorial.ShowBetError(error, FixBetErrorAmount(error, cell), m_Roulette.GetChipCostByType(chipType), cell);
                }
                // For cell and table limit errors the whole chip value is animated back.
                // Unknown-chip and money errors show no chip return.
                if(error != Roulette.BetErrorCode.UNKNOWN_CHIP && error != Roulette.BetErrorCode.PLAYER_MONEY_LIMIT && error != Roulette.BetErrorCode.PLAYER_TOURNAMENT_MONEY_LIMIT)
                {
                    m_Roulette.ChipAnimator.PlayChangeAnimation(this, m_Roulette.GetChipCostByType(chipType), cell, true, Vector3.zero);
                }
            }
        }
        else
        {
            // Released away from any cell while carrying an existing bet. The chip is animated to
            // the table plane, raised by 0.05 when the plane is hit, and the bet is cancelled the
            // same way as above.
            if (GUIDraggedChip.instance.IsNotNULL())
            {
                if (GUIDraggedChip.instance.Bet.Cell != null)
                {
                    var cursorHitInfo = CollisionManager.Raycast(m_Roulette.GUICamera.Camera.ScreenPointToRay(screenPoint), Layers.GetFlags(m_Roulette.LayerTablePlane), Layers.GetFlags(m_Roulette.ObjectsLayer));
                    if (cursorHitInfo != null)
                    {
                        Vector3 position = cursorHitInfo.Point + new Vector3(0, 0.05f, 0);
                        m_Roulette.ChipAnimator.PlayChangeAnimation(this, m_Roulette.GetChipCostByType(GUIDraggedChip.instance.ChipType), null, true, position);
                    }
                    OnCancelBet(new BetInfo2((long)GUIDraggedChip.instance.Bet.Amount, GUIDraggedChip.instance.Bet.Cell));
                    m_History.RemoveAt(GUIDraggedChip.instance.BetIndex);

                    TotalBet += GUIDraggedChip.instance.Bet.Amount;
                    Money -= GUIDraggedChip.instance.Bet.Amount;
                }
            }
        }
        ResetDraggedChip();
        m_TouchHistory.Clear();
    }

    /// <summary>
    /// While a touch is tracked, duplicates the newest entry with the current time each call. A
    /// still finger then keeps entries that Select's 0.1 s lookup can find.
    /// </summary>
    public void Process()
    {
        if (m_TouchHistory.Count > 0)
        {
            TouchCellInfo lastInfo = m_TouchHistory[m_TouchHistory.Count - 1];
            m_TouchHistory.Add(new TouchCellInfo(lastInfo.MajorCell, Time.time, lastInfo.TouchPos));
        }
    }

    /// <summary>
    /// Handles touch down and move. It updates button hover, highlights the cell or announced group
    /// under the finger, records touch history and turns a press that moves far enough into a
    /// dragged chip.
    /// </summary>
    public void Drag(UIEvent _Event)
    {
        if (!CanMakeBets())
        {
            return;
        }
        if (ExtensionUINode.IsNotNULL(m_Roulette) && m_Roulette.TutorialMode)
        {
            return;
        }
        OnUserAction();

        var screenPoint = UICamera.Camera.WorldToScreenPoint(_Event.Position);

        var ray = m_Roulette.GUICamera.Camera.ScreenPointToRay(screenPoint);
        var hitInfo = CollisionManager.Raycast(ray, Layers.GetFlags(m_Roulette.LayerCell, m_Roulette.LayerButton, m_Roulette.LayerAnonce), Layers.GetFlags(m_Roulette.ObjectsLayer));

        SetSpelledCells(null);
        SetSpelledAnonce(null);
        Cell cell = null;

        if (hitInfo != null)
        {
            if (hitInfo.Layer == m_Roulette.LayerButton)
            {
                hitInfo.Collision.SendMessage("OverButton", _Event);

                // Moving from one button to another sends OutButton to the old one before it is
                // replaced.
                if (m_LastOveredButton != null && m_LastOveredButton != hitInfo.Collision)
                {
                    m_LastOveredButton.SendMessage("OutButton", _Event);
                }
                m_LastOveredButton = hitInfo.Collision;
            }
            else
            {
                if (m_LastOveredButton != null)
                {
                    m_LastOveredButton.SendMessage("OutButton", _Event);
                }
                m_LastOveredButton = null;
            }

            if (hitInfo.Layer == m_Roulette.LayerCell)
            {
                cell = hitInfo.Collision.GetComponent<Cell>();
            }

            if (hitInfo.Layer == m_Roulette.LayerAnonce)
            {
                Anonce anonce = hitInfo.Collision.GetComponent<Anonce>();
                if (anonce != null)
                {
                    SetSpelledAnonce(anonce);
                }
            }
        }

        if (cell != null)
        {
            SetSpelledCells(new Cell[] { cell });

            m_TouchHistory.Add(new TouchCellInfo(cell, Time.time, screenPoint));
            // Count / 2 is integer division, so CeilToInt receives a whole number. With 7 entries
            // midIndex is 3, and RemoveRange drops entries 3 to 6.
            int midIndex = Mathf.CeilToInt(m_TouchHistory.Count / 2);
            if (m_TouchHistory.Count > 2 && (m_TouchHistory[midIndex].TouchTime - Time.time) > SELECT_CELL_TIME_OFFSET)
            {
                m_TouchHistory.RemoveRange(midIndex, m_TouchHistory.Count - midIndex);
            }
        }

        if (_Event.Type == UIEventType.TouchDown)
        {
            // A drag can start on a cell, or with no cell when a request was already made through
            // RequestDragChip. The new request keeps the hit cell, which may be null.
            if (cell != null || m_DragChipRequest != null)
            {
                m_TouchDownPoint = screenPoint;
                m_TouchDownTime = Time.time;
                RequestDragChip(_Event, cell);
            }
        }

        // Screen pixels are scaled by UICamera.pixelSize so they are comparable with
        // DragChipInertion.
        float dist = (m_TouchDownPoint - (Vector2)screenPoint).magnitude * UICamera.pixelSize;
        if (m_DragChipRequest != null && dist > DragChipInertion)
        {
            if (m_DragChipRequest.Cell != null)
            {
                // Lifts the newest history entry for that cell. The dragged chip carries a
                // negative bet and its history index, and the chips are removed from the table
                // right away; Select later cancels or moves the bet.
                for (int i = m_History.Count - 1; i >= 0; --i)
                {
                    var info = m_History[i];
                    if (info.Cell == m_DragChipRequest.Cell)
                    {
                        GUIDraggedChip.Instantiate(m_Roulette, m_Roulette.GetChipTypeByCost((long)info.Amount), info.Amount, new BetInfo2(-info.Amount, m_DragChipRequest.Cell), i, _Event.Position);
                        m_Roulette.ChipAnimator.AddChipsWithoutAnimation(this, info.Cell, -info.Amount, false);
                        break;
                    }
                }
            }
            else
            {
                // A new chip from the control bar carries an empty bet and index -1, so Select
                // does not cancel anything for it.
                GUIDraggedChip.Instantiate(m_Roulette, m_Roulette.GUIControlBar.SelectedChipType, m_Roulette.GetChipCostByType(m_Roulette.GUIControlBar.SelectedChipType), new BetInfo2(0, null), -1, _Event.Position);
            }

            if (!CanMakeBetsInPerspective)
            {
                SwitchView(ViewMode.Orthogonal);
            }
        }
        
        // A request on a cell that has no history entry creates no chip. If the finger passed the
        // threshold within DRAG_CHIP_DELAY, that request is dropped.
        if (GUIDraggedChip.instance.IsNULL() && m_DragChipRequest != null && dist > DragChipInertion && (Time.time - m_TouchDownTime) < DRAG_CHIP_DELAY)
        {
            ResetDraggedChip();
        }
    }

    /// <summary>
    /// Passes the swipe vector, start minus end, to a GUIDots component. This happens only when the
    /// swipe starts and ends on the same button.
    /// </summary>
    public void Swipe(Vector2 _StartPoint, Vector2 _EndPoint)
    {
        OnUserAction();
        _StartPoint = UICamera.Camera.WorldToScreenPoint(_StartPoint);
        _EndPoint = UICamera.Camera.WorldToScreenPoint(_EndPoint);

        var ray = m_Roulette.GUICamera.Camera.ScreenPointToRay(_StartPoint);
        var startHit = CollisionManager.Raycast(ray, Layers.GetFlags(m_Roulette.LayerCell, m_Roulette.LayerButton, m_Roulette.LayerAnonce), Layers.GetFlags(m_Roulette.ObjectsLayer));

        ray = m_Roulette.GUICamera.Camera.ScreenPointToRay(_EndPoint);
        var endHit = CollisionManager.Raycast(ray, Layers.GetFlags(m_Roulette.LayerCell, m_Roulette.LayerButton, m_Roulette.LayerAnonce), Layers.GetFlags(m_Roulette.ObjectsLayer));

        GameObject startButton = null;
        GameObject endButton = null;
        if (startHit != null && startHit.Layer == m_Roulette.LayerButton)
        {
            startButton = startHit.Collision;
        }
        if (endHit != null && endHit.Layer == m_Roulette.LayerButton && endHit.Collision == startButton)
        {
            endButton = endHit.Collision;
        }

        if (endButton != null && endButton.GetComponent<GUIDots>() != null)
        {
            endButton.GetComponent<GUIDots>().Swipe(_StartPoint - _EndPoint);
        }
    }

    /// <summary>
    /// OnUserAction runs before the CanMakeBets check, so even a refused chip selection resets the
    /// idle timer. With _RepeatSelection false, selecting the current type again does nothing.
    /// </summary>
    public void SelectChip(ChipType _Type, bool _RepeatSelection = true)
    {
        OnUserAction();
        if (!CanMakeBets())
        {
            return;
        }
        if (!_RepeatSelection)
        {
            if(m_ControlBar.SelectedChipType == _Type)
            {
                return;
            }
        }
        m_ControlBar.SelectedChipType = _Type;

        if (m_ViewMode == ViewMode.Perspective)
        {
            if (!CanMakeBetsInPerspective)
            {
                SwitchView(ViewMode.Orthogonal);
            }
        }
    }

    /// <summary>
    /// Removes every bet of this spin. Amounts are summed per Cell object and ordered by the
    /// table's cell list for the removal animation. A single cancel-all packet is sent, then the
    /// history and total are cleared.
    /// </summary>
    public void ClearAllBets()
    {
        OnUserAction();
        if (!CanMakeBets())
        {
            return;
        }

        var accumulativePerCellBet = new Dictionary<Cell, double>();
        foreach (BetInfo2 bet in m_History)
        {
            if (!accumulativePerCellBet.ContainsKey(bet.Cell))
            {
                accumulativePerCellBet[bet.Cell] = 0;
            }

            accumulativePerCellBet[bet.Cell] += bet.Amount;
        }

        Dictionary<Cell, double> accumulativeBets = new Dictionary<Cell, double>();
        foreach (var cell in m_Roulette.CellObjectsList)
        {
            if (accumulativePerCellBet.ContainsKey(cell))
            {
                accumulativeBets[cell] = accumulativePerCellBet[cell];
            }
        }

        foreach (var cellBet in accumulativeBets)
        {
            m_Roulette.ChipAnimator.PlayBetAnimation(this, cellBet.Key.transform.position, ChipType.Unknown, 0.05f, false, 0, true, cellBet.Value, new BetInfo2(-cellBet.Value, cellBet.Key));
        }

        if (!Connector.Instance.Blocked && m_Roulette.Session.Table.ID != ulong.MaxValue)
        {
            GameClient.instance.Send(new Network.Packets.CancelBet(m_Roulette.Session.Table.ID, m_Roulette.SpinID, true));
        }
        m_History.Clear();
        UpdateTotalBet(0);

        CancelDeferredAlert();
    }

    /// <summary>
    /// Undoes only the most recent history entry, which may be part of a larger chip split by
    /// CreateAnonceBet.
    /// </summary>
    public void ClearLastBet()
    {
        OnUserAction();
        if (!CanMakeBets())
        {
            return;
        }

        if (m_History.Count > 0)
        {
            var lastChip = m_History[m_History.Count - 1];

            m_History.RemoveAt(m_History.Count - 1);

            m_Roulette.ChipAnimator.AddChipsWithoutAnimation(this, lastChip.Cell, -lastChip.Amount, true, lastChip.Amount);
            OnCancelBet(lastChip);
            UpdateTotalBet(TotalBet - lastChip.Amount);
        }

        CancelDeferredAlert();
    }

    /// <summary>
    /// Replays the previous spin's bets after clearing the current ones. It needs a non-empty
    /// snapshot and Money of at least m_PrevCost: a previous cost of 150 with Money 120 opens the
    /// buy-in dialog instead.
    /// </summary>
    public void RepeatAllBets()
    {
        OnUserAction();
        if (!CanMakeBets())
        {
            Print.LogWarning("You can't make bets");
            return;
        }

        if (!RepeatIsValid())
        {
            Print.LogWarning("Your previous bet is NaN");
            CancelDeferredAlert();
            return;
        }

        if (Money >= m_PrevCost)
        {
            ClearAllBets();
            if (m_PrevBets != null)
            {
                m_Roulette.ChipAnimator.PlayBetAnimation(this, Vector3.zero, ChipType.Unknown, 0.025f, true, 0.2f, true, 0, m_PrevBets.ToArray());
                OnBetCreated(m_PrevBets.ToArray());
            }
        }
        else
        {
            ShowAddChipsDialog();
        }
    }

    /// <summary>
    /// Finds the cell for each cell type and bets the selected chip on each one, using the same
    /// capping and validation as announced bets.
    /// </summary>
    public void RepeatCells(List<CellType> _Cells)
    {
        OnUserAction();

        if (!CanMakeBets() || _Cells == null || _Cells.Count == 0)
        {
            return;
        }

        Cell[] cells = new Cell[_Cells.Count];
        for (int i = 0; i < _Cells.Count; ++i)
        {
            cells[i] = m_Roulette.FindCellByTypes(_Cells[i]);
        }

        CteateBetsWithSelectedChipType("RepeatCells",cells, null);
    }

    /// <summary>
    /// Works only for a seated player whose table has an animation and whose view is Perspective or
    /// Orthogonal.
    /// </summary>
    public void EnlargeTable()
    {
        if (m_Roulette.Session.Spectate)
        {
            return;
        }
        else if (m_Roulette.TableAnimation == null)
        {
            return;
        }
        else if (m_ViewMode == ViewMode.Orthogonal || m_ViewMode == ViewMode.Perspective)
        {
            m_Roulette.TableAnimation.EnlargeTableFunc();
        }
    }

    /// <summary>
    /// In single-player sessions the spin starts a new free state; otherwise it confirms the bets
    /// through EndPlay. The tutorial step is recorded even when betting is refused.
    /// </summary>
    public void DoSpin()
    {
        m_Roulette.GUITutorial.CheckAction(GUITutorial.TutorialAction.SPIN);
        if (!CanMakeBets())
        {
            return;
        }

        if (m_Roulette.Session.IsSingle)
        {
            m_Roulette.NewFreeState();
        }
        else
        {
            EndPlay();
        }
    }
    #endregion
    #endregion

    #region IPlayer implementation

    /// <summary>
    /// Notifies the server of cancelled bets, passing false where ClearAllBets passes true. It does
    /// not change the history or totals; callers do that.
    /// </summary>
    public void OnCancelBet(params BetInfo2[] _Bets)
    {
        m_Roulette.History.DisableRoulettist();
        if (_Bets == null || _Bets.Length == 0)
        {
            return;
        }

        if(!Connector.Instance.Blocked && m_Roulette.Session.Table.ID != ulong.MaxValue)
        {
            GameClient.instance.Send(new Network.Packets.CancelBet(m_Roulette.Session.Table.ID, m_Roulette.SpinID, false, _Bets));
        }
    }

    public void OnCreateBet(List<BetInfo2> _Bets)
    {
        OnBetCreated(_Bets.ToArray());
    }

    /// <summary>
    /// Sends new bets, then records them. If the repeat-bet map holds an amount for the bet's cell,
    /// the bet is split by SubstructBetFromRepeatBetMap; only positive pieces go into history.
    /// TotalBet always grows by the full bet amount.
    /// </summary>
    public void OnBetCreated(params BetInfo2[] _Bets)
    {
        m_Roulette.History.DisableRoulettist();
        if (_Bets == null || _Bets.Length == 0)
        {
            return;
        }

        if(!Connector.Instance.Blocked && m_Roulette.Session.Table.ID != ulong.MaxValue)
        {
            GameClient.instance.Send(new Network.Packets.CreateBets(m_Roulette.Session.Table.ID, m_Roulette.SpinID, _Bets));
        }

        foreach (BetInfo2 bet in _Bets)
        {
            BetInfo2[] betInfos = RepeatBetMapCellSum(bet.Cell) > 0 ? SubstructBetFromRepeatBetMap(bet) : new BetInfo2[] { bet };
            UpdateTotalBet(TotalBet + bet.Amount);

            foreach (var betInfo in betInfos)
            {
                if (betInfo.Amount > 0)
                {
                    m_History.Add(betInfo);
                }
            }
        }

        // If another player's chip stack is on show, with a Place above 0 that is not this
        // player's, it is hidden so the new chips are not shown under a different stack.
        if (m_Roulette.VisibleChipStackPlace.Place > 0 && m_Roulette.VisibleChipStackPlace.Place != PlaceIndex)
        {
            m_Roulette.VisibleChipStackPlace.Reset();
        }
    }

    /// <summary>
    /// Records bets supplied from outside. Instant bets are drawn and recorded as they are.
    /// Otherwise a bet is kept only when the repeat-bet map holds an amount for its cell, and
    /// skipped bets do not change TotalBet.
    /// </summary>
    public override void CreateBets(bool _InstantBets, params BetInfo2[] _Bets)
    {
        if (_Bets == null || _Bets.Length == 0)
        {
            return;
        }

        foreach (BetInfo2 bet in _Bets)
        {
            BetInfo2[] betInfos;

            if (_InstantBets)
            {
                m_Roulette.ChipAnimator.AddChipsWithoutAnimation(this, bet.Cell, bet.Amount, false);
                betInfos = new BetInfo2[] { bet };
            }
            else
            {
                if (RepeatBetMapCellSum(bet.Cell) <= 0)
                {
                    continue;
                }
                betInfos = SubstructBetFromRepeatBetMap(bet);
            }

            foreach (var betInfo in betInfos)
            {
                if (betInfo.Amount <= 0)
                {
                    continue;
                }
                m_History.Add(betInfo);
            }

            UpdateTotalBet(TotalBet + bet.Amount);
        }
    }

    /// <summary>
    /// Sums this spin's history for the cell group given by the cell types, matched by hash. Copies
    /// of the matching entries are returned through the out parameter, or null when there are none.
    /// </summary>
    public override double TotalLastBet(CellType[] _Cells, out BetInfo2[] _LastBetInfo)
    {
        double sum = 0;
        _LastBetInfo = null;
        List<BetInfo2> bets = new List<BetInfo2>();

        ulong hash = Cell.GetHashForCellTypes(_Cells);
        foreach(BetInfo2 bet in m_History)
        {
            if(bet.Cell.Hash == hash)
            {
                sum += bet.Amount;
                bets.Add(new BetInfo2(bet.Amount, bet.Cell));
            }
        }

        if(bets.Count > 0)
        {
            _LastBetInfo = bets.ToArray();
        }

        return sum;
    }
    #endregion
    #region Members
    #region Types
    public enum ViewMode
    {
        None,
        Perspective,        
        Orthogonal
    }

    /// <summary>
    /// One touch sample: the cell under the finger, when it was seen and its screen position.
    /// </summary>
    private class TouchCellInfo
    {
        public Cell MajorCell = null;
        public float TouchTime = 0;
        public Vector2 TouchPos = Vector2.zero;
        public TouchCellInfo(Cell _MajorCell, float _TouchTime, Vector2 _TouchPos)
        {
            MajorCell = _MajorCell;
            TouchTime = _TouchTime;
            TouchPos = _TouchPos;
        }
    }
    public class DragChipRequest
    {
        #region Properties
        public Cell Cell
        {
            get;
            private set;
        }
        #endregion
        public DragChipRequest(Cell _Cell)
        {
            Cell = _Cell;
        }
    }
    #endregion
   #endregion

    #region Implementation
    /// <summary>
    /// The tray is returned through a ref argument and stays null if the animator does not fill it.
    /// </summary>
    private GUIChipTray GetTray()
    {
        GUIChipTray ct = null;
        m_Roulette.GUIPlayersAnim.GetChipTray(this, ref ct);
        return ct;
    }

    private void InitStartView()
    {
        SwitchView(ViewMode.Perspective);
    }

    /// <summary>
    /// Perspective and None both use the perspective camera, enable the gift button and hide the
    /// player's chip stack (-1). Orthogonal enables help and shows the stack at PlaceIndex. The
    /// mode is stored after the camera change and counts as a user action.
    /// </summary>
    private void SwitchView(ViewMode _ViewMode)
    {
        switch (_ViewMode)
        {
            case ViewMode.Perspective:
            case ViewMode.None:
                if (m_ControlBar.IsNotNULL())
                {
                    m_ControlBar.EnableGift();
                }
                if (m_Roulette.GUICamera != null) m_Roulette.GUICamera.SwitchToView(ViewModeRoulette.PERSPECTIVE);
                m_Roulette.VisibleChipStackPlace.Set(-1);
                break;
            case ViewMode.Orthogonal:
                if (m_ControlBar.IsNotNULL())
                {
                    m_ControlBar.EnableHelp();
                }
                m_Roulette.VisibleChipStackPlace.Set(PlaceIndex);
                if (m_Roulette.GUICamera != null) m_Roulette.GUICamera.SwitchToView(ViewModeRoulette.ORTHOGONAL);
                break;
        }
        m_ViewMode = _ViewMode;
        OnUserAction();
    }

    /// <summary>
    /// Returns the limit shown with a bet error: the cell min or max, the table category total, or
    /// the selected chip cost for money errors. Other codes return 0. The cell codes require a
    /// non-null cell.
    /// </summary>
    private double FixBetErrorAmount(Roulette.BetErrorCode _Code, Cell _Cell)
    {
        var category = (m_Roulette.Session.Table as RouletteTableInfo).Category;
        double minLimit = double.MaxValue;
        double maxLimit = 0;
        foreach (BetMinMax betMinMax in category.Bets.Values)
        {
            minLimit = betMinMax.MinBet < minLimit ? betMinMax.MinBet : minLimit;
            maxLimit = betMinMax.MaxBet > maxLimit ? betMinMax.MaxBet : maxLimit;
        }

        switch (_Code)
        {
            case Roulette.BetErrorCode.MIN_CELL_LIMIT:
                return _Cell.BetMinMax.MinBet;
            case Roulette.BetErrorCode.MAX_CELL_LIMIT:
                return _Cell.BetMinMax.MaxBet;
            case Roulette.BetErrorCode.TABLE_BET_LIMIT:
                return category.Total;
            case Roulette.BetErrorCode.PLAYER_MONEY_LIMIT:
            case Roulette.BetErrorCode.PLAYER_TOURNAMENT_MONEY_LIMIT:
                return m_Roulette.GetChipCostByType(m_ControlBar.SelectedChipType);
        }
        return 0;
    }

    /// <summary>
    /// Returns how much of _MoneyIn can go on the cell, checking in this order: cell min, cell max
    /// room, money, min again after capping by money, and the table total. Cell min 10, max 100, 95
    /// already placed, chip 25 and Money 200 gives 5.
    /// </summary>
    private double GetAvaibleBet(PlayerRoulette _Player, Cell _Cell, double _MoneyIn, out Roulette.BetErrorCode _Error)
    {
        var currentCellBets = GetCellBets(_Cell);

        // A sum of exactly zero is exempt from the minimum check.
        if ((currentCellBets + _MoneyIn != 0) && (currentCellBets + _MoneyIn < _Cell.BetMinMax.MinBet))
        {
            Print.LogWarning("You have reached the limit of the minimum bet on the cell");
            _Error = Roulette.BetErrorCode.MIN_CELL_LIMIT;
            return 0;
        }

        var cellMaxBet = _Cell.BetMinMax.MaxBet - currentCellBets;
        var limit = cellMaxBet < _MoneyIn ? cellMaxBet : _MoneyIn;
        if (limit <= 0)
        {
            Print.LogWarning("You have reached the limit of the maximum bet on the cell");
            _Error = Roulette.BetErrorCode.MAX_CELL_LIMIT;
            return 0;
        }

        if (_Player.Money <= 0)
        {
            Print.LogWarning("You don't have enought chips for this bet");
            // The money error code differs between tournament and normal tables; only the normal
            // one opens the buy-in dialog in Select.
            _Error = m_Roulette.IsTournament ? Roulette.BetErrorCode.PLAYER_TOURNAMENT_MONEY_LIMIT : Roulette.BetErrorCode.PLAYER_MONEY_LIMIT;
            return 0;
        }

        var finalLimit = Math.Min(limit, _Player.Money);
        if ((currentCellBets + finalLimit != 0) && (currentCellBets + finalLimit < _Cell.BetMinMax.MinBet))
        {
            Print.LogWarning("You have reached the limit of the minimum bet on the cell");
            _Error = Roulette.BetErrorCode.MIN_CELL_LIMIT;
            return 0;
        }

        var tableTotal = (m_Roulette.Session.Table as RouletteTableInfo).Category.Total;
        if (_Player.TotalBet + finalLimit >  tableTotal)
        {
            Print.LogWarning("You have reached the limit of the maximum bet on the table");
            _Error = Roulette.BetErrorCode.TABLE_BET_LIMIT;
            return 0;
        }

        _Error = Roulette.BetErrorCode.NONE;
        return finalLimit;
    }

    /// <summary>
    /// Checks an announced bet the same way CreateAnonceBet splits it. The sum of the capped
    /// amounts must be non-zero, must fit under the table total and must be covered by Money.
    /// </summary>
    private Roulette.BetErrorCode IsAnonceBetValid(PlayerRoulette _Player, Cell[] _Cells, double _Money)
    {
        if(m_ControlBar.SelectedChipType == ChipType.Unknown)
        {
            Print.LogWarning("You can not select chip for bets");
            return Roulette.BetErrorCode.UNKNOWN_CHIP;
        }

        var tableTotal = (m_Roulette.Session.Table as RouletteTableInfo).Category.Total;
        double anonceSum = 0;
        var groups = _Cells.GroupBy(cell => cell);
        foreach (var group in groups)
        {
            Cell cell = group.Key;

            double currentBetAmount = GetCellBets(cell);
            double max = cell.BetMinMax.MaxBet;

            var groupChipsBet = _Money * group.Count();

            double notExceededSum = max - currentBetAmount;
            notExceededSum = groupChipsBet <= notExceededSum ? groupChipsBet : notExceededSum;
            anonceSum += notExceededSum;
        }
        if (anonceSum == 0)
        {
            Print.LogWarning("You have reached the limit of the maximum bet for all of anonce cells");
            return Roulette.BetErrorCode.ANONCE_LIMIT;
        }

        if (_Player.TotalBet + anonceSum > tableTotal)
        {
            Print.LogWarning("You have reached the limit of the maximum bet on the table for this anonce");
            return Roulette.BetErrorCode.TABLE_BET_LIMIT;
        }

        if (_Player.Money < anonceSum)
        {
            Print.LogWarning("You don't have enought chips for this bet for this anonce");
            return m_Roulette.IsTournament ? Roulette.BetErrorCode.PLAYER_TOURNAMENT_MONEY_LIMIT : Roulette.BetErrorCode.PLAYER_MONEY_LIMIT;
        }
        return Roulette.BetErrorCode.NONE;
    }

    /// <summary>
    /// Matches by cell hash rather than by object, so every Cell with the same hash counts toward
    /// the same total.
    /// </summary>
    private double GetCellBets(Cell _Cell)
    {
        double result = 0;

        foreach (BetInfo2 bet in m_History)
        {
            if (_Cell.Hash == bet.Cell.Hash)
            {
                result += bet.Amount;
            }
        }

        return result;
    }
    #endregion
}
