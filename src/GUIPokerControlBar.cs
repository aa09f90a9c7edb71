/*
 * Drives a poker table's player control bar: it builds the fold, check/fold, check, call and
 * call-any buttons next to the inherited raise control, and decides which of them are usable for
 * each player phase. The static Create picks an HD or SD subclass and then runs the instance
 * Create. That stores the table, subscribes to sit-out notices and builds a hidden action info
 * bar, while DoAwake subscribes to phase changes. Each accepted phase change goes through
 * SetPanelStateForPlayerPhase to one Phase method. A button press either acts at once through the
 * manual player, or clears all toggles and then records one deferred action, so at most one toggle
 * is on. A sit-out runs a one-second countdown coroutine that ends by switching to the
 * before-first-game state.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Subclasses supply the button rectangles, the root node for the buttons and the way deferred
/// buttons are hidden; this class wires those pieces to the player's actions.
/// </summary>
public abstract class GUIPokerControlBar : GUIControlBarWithRaiseBase {
    /// <summary>
    /// Created hidden in Create on the table's board. Only PhaseDoingStake shows it, and every
    /// other phase method except PhaseStandBy's sibling paths hides it again.
    /// </summary>
    private UIPokerActionInfoBar m_PokerActionsBar;
    /// <summary>
    /// Handle of the running sit-out countdown, or null when none runs; StopSitout stops it and
    /// clears it.
    /// </summary>
    private Coroutine m_SitoutTimeCorountine;

    /// <summary>
    /// Parent node for every action button and for the raise button, since RaiseButtonNode returns
    /// it.
    /// </summary>
    protected abstract UINode RootForControlButtons { get; }
    protected abstract Rect FoldRect { get; }
    protected abstract Rect CheckFoldRect { get; }
    protected abstract Rect CheckRect { get; }
    protected abstract Rect CallRect { get; }
    protected abstract Rect CallAnyRect { get; }
    protected abstract void HideDeferredActionsButtons();

    protected GUIPokerControlBar() { }

    /// <summary>
    /// Subclass choice follows AppConfig.IS_HD. The instance Create must run before the bar is
    /// used, because it sets Table and builds the info bar.
    /// </summary>
    public static GUIPokerControlBar Create(UINode _Parent, Rect _Rect, PokerBase _Table) {
        GUIPokerControlBar pokerPanel;
        if (AppConfig.IS_HD) {
            pokerPanel = UITools.CreateObject<GUIPokerControlBarHD>(_Parent, "GUIPokerScreenPanelHD");
        } else {
            pokerPanel = UITools.CreateObject<GUIPokerControlBarSD>(_Parent, "GUIPokerScreenPanelSD");
        }

        pokerPanel.Create(_Rect, _Table);
        return pokerPanel;
    }

    protected PokerBase Table {
        get;
        private set;
    }

    /// <summary>
    /// Null when Table is not a Poker. Several members reach the logger through this value.
    /// </summary>
    protected Poker Poker {
        get { return Table as Poker; }
    }

    /// <summary>
    /// Recomputed on each access: the first PlayerManualPoker among the players, or null when Poker
    /// or its Players list is missing or holds no such player.
    /// </summary>
    protected PlayerManualPoker ManualPlayer {
        get {
            if (Poker.IsNULL() || Poker.Players == null) {
                return null;
            }
            return Poker.Players.OfType<PlayerManualPoker>().FirstOrDefault();
        }
    }

    public virtual GUIPokerScreenButton ButtonFold { get; set; }
    public virtual GUIPokerScreenButton ButtonCheckFold { get; set; }
    public virtual GUIPokerScreenButton ButtonCheck { get; set; }
    public virtual GUIPokerScreenButton ButtonCall { get; set; }
    public virtual GUIPokerScreenButton ButtonCallAny { get; set; }

    protected GUIPokerScreenButton SitOutLabel { get; set; }

    protected UISpeechRec SpeechRec { get; set; }

    public override UINode RaiseButtonNode {
        get {
            return RootForControlButtons;
        }
    }

    protected override GameID GameID {
        get {
            return GameID.POKER;
        }
    }

    public override UIEventType SupportEvents {
        get {
            return base.SupportEvents | UIEventType.TouchDown | UIEventType.TouchMove | UIEventType.TouchUp | UIEventType.Input;
        }
    }

    /// <summary>
    /// The raise amount is used if it is positive, otherwise the bet amount if positive, otherwise
    /// 0; e.g. Raise 0 and Bet 50 give 50.
    /// </summary>
    protected override double Min {
        get {
            if (this.ManualPlayer == null) {
                this.Poker.LogError("ManualPlayer is null!");
                return 0;
            }

            if (this.ManualPlayer.StakeConfig == null) {
                this.Poker.LogError("ManualPlayer.StackConfig is null!");
                return 0;
            }

            double min = 0;
            if (this.ManualPlayer.StakeConfig.Raise > 0) {
                min = this.ManualPlayer.StakeConfig.Raise;
            } else if (this.ManualPlayer.StakeConfig.Bet > 0) {
                min = this.ManualPlayer.StakeConfig.Bet;
            }
            return min;
        }
    }

    protected override double Max {
        get {
            if (this.ManualPlayer == null) {
                this.Poker.LogError("ManualPlayer is null!");
                return 0;
            }

            if (this.ManualPlayer.StakeConfig == null) {
                this.Poker.LogError("ManualPlayer.StackConfig is null!");
                return 0;
            }

            return this.ManualPlayer.StakeConfig.Max;
        }
    }

    /// <summary>
    /// True when the player's money exceeds Max by less than 0.1. With Money 1000, Max 999.95 gives
    /// a gap of 0.05, so true, while Max 900 gives false. A missing player also yields true.
    /// </summary>
    protected override bool MaxIsAllMoney {
        get {
            if (this.ManualPlayer == null) {
                this.Poker.LogError("ManualPlayer is null!");
                return true;
            }

            return this.ManualPlayer.Money - this.Max < 0.1;
        }
    }

    /// <summary>
    /// A null or non-Poker table is only logged, and the rest of setup still runs with that table.
    /// </summary>
    public virtual void Create(Rect _Rect, PokerBase _Table) {
        base.Create(_Rect);

        if (_Table.IsNULL()) {
            Print.Log("_Table is null!");
        } else if (!(_Table is Poker)) {
            Print.Log("_Table is not Poker!");
        }

        this.Table = _Table;

        // The sit-out countdown can only start when the table is a Poker, because only then is
        // this handler attached.
        if (this.Poker.IsNotNULL()) {
            this.Poker.PlayerSitOut += this.Poker_PlayerSitOut;
        }

        this.m_PokerActionsBar = UIPokerActionInfoBar.Instantiate(_Table.Board, false, 0, 0);
        this.m_PokerActionsBar.Hide();
    }

    protected override UIButton CreateCustomRaiseButton(Rect _ButtonRect, UINode _Node) {
        GUIPokerRaiseScreenButton raiseButton = GUIPokerRaiseScreenButton.Create(_Node, "raise_screenbutton", _ButtonRect, Language.Get("POKER_PANEL_RAISE_DEFAULT"));
        return raiseButton;
    }

    /// <summary>
    /// Fold, check and call get both an instant and a deferred handler. Check/fold and call-any get
    /// only a deferred one. The base call runs after all five buttons exist.
    /// </summary>
    protected override void CreateScreenButtons() {
        this.ButtonFold = GUIPokerScreenButton.Create(this.RootForControlButtons
                          , "fold_screenbutton"
                          , this.FoldRect
                          , this.InstantFold
                          , this.DeferredFold
                          , Language.Get("POKER_PANEL_FOLD")
                          , Language.Get("POKER_PANEL_FOLD"));
        this.ButtonCheckFold = GUIPokerScreenButton.Create(this.RootForControlButtons
                               , "checkfold_screenbutton"
                               , this.CheckFoldRect
                               , this.DeferredCheckFold
                               , Language.Get("POKER_PANEL_CHECK_FOLD"));

        this.ButtonCheck = GUIPokerScreenButton.Create(this.RootForControlButtons
                           , "check_screenbutton"
                           , this.CheckRect
                           , this.InstantCheck
                           , this.DeferredCheck
                           , Language.Get("POKER_PANEL_CHECK")
                           , Language.Get("POKER_PANEL_CHECK"));

        this.ButtonCall = GUIPokerScreenButton.Create(this.RootForControlButtons
                          , "call_screenbutton"
                          , this.CallRect
                          , this.InstantCall
                          , this.DeferredCall
                          , Language.Get("POKER_PANEL_CALL")
                          , Language.Get("POKER_PANEL_CALL"));

        this.ButtonCallAny = GUIPokerScreenButton.Create(this.RootForControlButtons
                             , "callany_screenbutton"
                             , this.CallAnyRect
                             , this.DeferredCallAny
                             , Language.Get("POKER_PANEL_CALL_ANY"));
        base.CreateScreenButtons();
    }

    /// <summary>
    /// Only the raise control is hidden here, and only when its slider exists; the five action
    /// buttons keep their state.
    /// </summary>
    public virtual void HideInstantActionsButtons() {
        if (this.RaiseControlSlider.IsNotNULL()) {
            HideRaiseControl();
        }
    }

    /// <summary>
    /// A null stake config counts as a call of 0, so the call button falls back to its default
    /// label.
    /// </summary>
    public virtual void ShowInstantActionsButtons(PlayerStakeEventArgsPrivate _StakeConfig) {
        UpdateActionButtonLabels(_StakeConfig == null ? 0 : _StakeConfig.Call);
    }


    /// <summary>
    /// Every known phase maps to one Phase method. An unknown value is only logged, leaving the
    /// panel unchanged.
    /// </summary>
    public void SetPanelStateForPlayerPhase(PokerPlayerPhase _Phase) {
        Poker.Log("Setting panel for " + _Phase + " phase.");
        switch (_Phase) {
        case PokerPlayerPhase.DoingStake:
            PhaseDoingStake();
            break;
        case PokerPlayerPhase.StandBy:
            PhaseStandBy();
            break;
        case PokerPlayerPhase.BeforeFirstGame:
            PhaseBeforeFirstGame();
            break;
        case PokerPlayerPhase.NotInGame:
            PhaseNotInGame();
            break;
        case PokerPlayerPhase.Sitout:
            PhaseSitout();
            break;
        case PokerPlayerPhase.None:
            PhaseNone();
            break;
        default:
            Poker.LogError("Uknown phase: " + _Phase);
            break;
        }
    }

    /// <summary>
    /// Paired with the unsubscribe in DoDestroy, so a destroyed bar stops reacting to phase
    /// changes.
    /// </summary>
    protected override void DoAwake() {
        base.DoAwake();
        EventSink.PlayerPhaseChanged += EventSink_PlayerPhaseChanged;
    }

    protected override void DoDestroy() {
        base.DoDestroy();
        EventSink.PlayerPhaseChanged -= EventSink_PlayerPhaseChanged;

        if (SpeechRec.IsNotNULL()) {
            SpeechRec.Remove();
        }
    }

    protected override bool ShowRaiseControl() {
        if (RemoteConfig.LogPokerTableButton) {
            StatisticManager.LogUIButtonClick("poker_action_button_raise");
        }
        // Returns the base result unchanged; the click is logged whether or not the control opens.
        if (base.ShowRaiseControl()) {
            return true;
        }
        return false;
    }

    protected override void HideRaiseControl() {
        base.HideRaiseControl();
        // After the base hides the raise control, the hot control is reset to 0.
        UIRender.HotControl = 0;
    }

    protected override void OnHideRaiseControl() {
        base.OnHideRaiseControl();
    }

    protected override bool RaiseButtonIsActive() {
        // Active when the Disabled flag bit is clear in the raise button's CurrentType. Other
        // flags set alongside it do not matter.
        return ((ButtonRaise as GUIPokerScreenButton).CurrentType & GUIPokerScreenButton.ButtonType.Disabled) == 0;
    }

    /// <summary>
    /// Raise is chosen when the stake config allows a raise, otherwise bet when it allows a bet,
    /// otherwise neither. The amount is cast to ulong, so 125.7 becomes 125. The base call runs in
    /// every case, even when no player is found.
    /// </summary>
    protected override void RaiseOrBet(double _Amount) {
        this.HideInstantActionsButtons();

        if (this.ManualPlayer == null || this.ManualPlayer.StakeConfig == null) {
            Poker.LogError("ManualPlayer or stake config is null!");
        } else {
            if (this.ManualPlayer.StakeConfig.Raise > 0) {
                ManualPlayer.DoRaise((ulong)_Amount);
            } else if (this.ManualPlayer.StakeConfig.Bet > 0) {
                ManualPlayer.DoBet((ulong)_Amount);
            }
        }

        base.RaiseOrBet(_Amount);
    }

    /// <summary>
    /// A positive amount is formatted into the call text, e.g. a call of 200 shows its currency
    /// string. Zero or a negative amount uses the default label. Both ToggleText and Text get the
    /// same label, so deferred and instant modes read the same.
    /// </summary>
    protected virtual void UpdateActionButtonLabels(long _Amount) {
        string buttonLabel;
        if (_Amount > 0) {
            buttonLabel = string.Format(Language.Get("POKER_PANEL_CALL"),
                                        Utility.ToDisplayCurrencyString(_Amount, true, false, false, true));
        } else {
            buttonLabel = Language.Get("POKER_PANEL_CALL_DEFAULT");
        }

        this.ButtonCall.ToggleText = buttonLabel;
        this.ButtonCall.Text = buttonLabel;
    }

    /// <summary>
    /// Clears the deferred buttons and re-enables raising. The instant buttons and the info bar,
    /// filled with the check, call and raise values, are shown only when both the manual player and
    /// its stake config exist; otherwise both are hidden.
    /// </summary>
    protected virtual void PhaseDoingStake() {
        //reset
        this.HideDeferredActionsButtons();
        this.DisableRaiseControl = false;

        var shouldShowPanel = true;
        if (this.ManualPlayer == null) {
            this.Poker.LogError("ManualPlayer is null!");
            shouldShowPanel = false;
        } else if (this.ManualPlayer.StakeConfig == null) {
            this.Poker.LogError("lPlayer.StakeConfig is null!");
            shouldShowPanel = false;
        }

        if (shouldShowPanel) {
            this.ShowInstantActionsButtons(this.ManualPlayer.StakeConfig);
            this.m_PokerActionsBar.RecalculateText(this.ManualPlayer.StakeConfig.Check, this.ManualPlayer.StakeConfig.Call, this.ManualPlayer.StakeConfig.Raise);
            this.m_PokerActionsBar.Show();
        } else {
            this.HideInstantActionsButtons();
            this.m_PokerActionsBar.Hide();
        }
    }

    /// <summary>
    /// Turns all five buttons into toggles with none selected and clears the player's deferred
    /// action, so the player can queue a choice while waiting; raising is disabled.
    /// </summary>
    protected virtual void PhaseStandBy() {
        this.HideInstantActionsButtons();
        this.ResetDeferredActionsButtons();
        this.ShowDeferredActionsButtons();
        this.DisableRaiseControl = true;
        this.m_PokerActionsBar.Hide();
    }

    /// <summary>
    /// Disables raising and clears any queued deferred action, but leaves the button types and
    /// instant controls as they were.
    /// </summary>
    protected virtual void PhaseBeforeFirstGame() {
        DisableRaiseControl = true;
        ResetDeferredActionsButtons();
        this.m_PokerActionsBar.Hide();
    }

    /// <summary>
    /// Hides both the deferred and the instant controls, since the player is not in the hand.
    /// </summary>
    protected virtual void PhaseNotInGame() {
        HideDeferredActionsButtons();
        HideInstantActionsButtons();
        DisableRaiseControl = true;
        this.m_PokerActionsBar.Hide();
    }

    /// <summary>
    /// Buttons are left as they are. The countdown is started separately, by Poker_PlayerSitOut.
    /// </summary>
    protected virtual void PhaseSitout() {
        DisableRaiseControl = true;
        this.m_PokerActionsBar.Hide();
    }

    /// <summary>
    /// Same as the before-first-game state: raising is disabled, deferred choices are cleared and
    /// the info bar is hidden.
    /// </summary>
    protected virtual void PhaseNone() {
        DisableRaiseControl = true;
        ResetDeferredActionsButtons();
        this.m_PokerActionsBar.Hide();
    }

    /// <summary>
    /// When no countdown runs, this only sets the already-null handle.
    /// </summary>
    protected virtual void StopSitout() {
        if (this.m_SitoutTimeCorountine != null) {
            StopCoroutine(this.m_SitoutTimeCorountine);
        }

        this.m_SitoutTimeCorountine = null;
    }

    /// <summary>
    /// All five buttons switch to Toggle type; their toggled state is left to
    /// ResetDeferredActionsButtons.
    /// </summary>
    protected virtual void ShowDeferredActionsButtons() {
        ButtonFold.CurrentType = GUIPokerScreenButton.ButtonType.Toggle;
        ButtonCheckFold.CurrentType = GUIPokerScreenButton.ButtonType.Toggle;
        ButtonCheck.CurrentType = GUIPokerScreenButton.ButtonType.Toggle;
        ButtonCall.CurrentType = GUIPokerScreenButton.ButtonType.Toggle;
        ButtonCallAny.CurrentType = GUIPokerScreenButton.ButtonType.Toggle;
    }

    /// <summary>
    /// Each Deferred handler calls this first, so selecting one choice clears the others and the
    /// player's stored action.
    /// </summary>
    protected void ResetDeferredActionsButtons() {
        ButtonFold.Toggled = false;
        ButtonCheckFold.Toggled = false;
        ButtonCheck.Toggled = false;
        ButtonCall.Toggled = false;
        ButtonCallAny.Toggled = false;

        if (this.ManualPlayer != null) {
            this.ManualPlayer.SetDeferredAction(DeferredAction.None);
        }
    }

    /// <summary>
    /// A true value selects fold as the deferred action. A false value leaves nothing selected,
    /// because the reset already cleared all toggles. The same pattern holds for the four handlers
    /// below.
    /// </summary>
    protected void DeferredFold(bool _Value) {
        this.ResetDeferredActionsButtons();

        ButtonFold.Toggled = _Value;
        if (this.ManualPlayer != null) {
            this.ManualPlayer.SetDeferredAction(_Value ? DeferredAction.Fold : DeferredAction.None);
        }

        if (RemoteConfig.LogPokerTableButton) {
            StatisticManager.LogUIButtonClick("poker_action_button_fold");
        }
    }

    protected void DeferredCheckFold(bool _Value) {
        this.ResetDeferredActionsButtons();

        ButtonCheckFold.Toggled = _Value;
        if (this.ManualPlayer != null) {
            this.ManualPlayer.SetDeferredAction(_Value ? DeferredAction.CheckFold : DeferredAction.None);
        }

        if (RemoteConfig.LogPokerTableButton) {
            StatisticManager.LogUIButtonClick("poker_action_button_checkfold");
        }
    }

    protected void DeferredCheck(bool _Value) {
        this.ResetDeferredActionsButtons();

        ButtonCheck.Toggled = _Value;
        if (this.ManualPlayer != null) {
            this.ManualPlayer.SetDeferredAction(_Value ? DeferredAction.Check : DeferredAction.None);
        }

        if (RemoteConfig.LogPokerTableButton) {
            StatisticManager.LogUIButtonClick("poker_action_button_check");
        }
    }

    protected void DeferredCall(bool _Value) {
        this.ResetDeferredActionsButtons();

        ButtonCall.Toggled = _Value;
        if (this.ManualPlayer != null) {
            this.ManualPlayer.SetDeferredAction(_Value ? DeferredAction.Call : DeferredAction.None);
        }

        if (RemoteConfig.LogPokerTableButton) {
            StatisticManager.LogUIButtonClick("poker_action_button_call");
        }
    }

    protected void DeferredCallAny(bool _Value) {
        this.ResetDeferredActionsButtons();

        ButtonCallAny.Toggled = _Value;
        if (this.ManualPlayer != null) {
            this.ManualPlayer.SetDeferredAction(_Value ? DeferredAction.CallAny : DeferredAction.None);
        }

        if (RemoteConfig.LogPokerTableButton) {
            StatisticManager.LogUIButtonClick("poker_action_button_callany");
        }
    }

    /// <summary>
    /// The raise control is hidden before the action is sent; the click is logged even when no
    /// manual player exists.
    /// </summary>
    protected void InstantFold() {
        HideInstantActionsButtons();

        if (this.ManualPlayer != null) {
            ManualPlayer.DoFold();
        }
        if (RemoteConfig.LogPokerTableButton) {
            StatisticManager.LogUIButtonClick("poker_action_button_fold");
        }
    }

    protected void InstantCheck() {
        HideInstantActionsButtons();


        if (this.ManualPlayer != null) {
            ManualPlayer.DoCheck();
        }

        if (RemoteConfig.LogPokerTableButton) {
            StatisticManager.LogUIButtonClick("poker_action_button_check");
        }
    }

    protected void InstantCall() {
        HideInstantActionsButtons();


        if (this.ManualPlayer != null) {
            ManualPlayer.DoCall();
        }

        if (RemoteConfig.LogPokerTableButton) {
            StatisticManager.LogUIButtonClick("poker_action_button_call");
        }
    }

    /// <summary>
    /// With 3 seconds the label shows 3, 2 and 1 for one second each. After that, if a manual
    /// player exists, the countdown stops itself and switches to the before-first-game state. With
    /// 0 or less, no text is shown and the switch happens at once.
    /// </summary>
    protected virtual IEnumerator CountdownCoroutine(int _Seconds) {
        while (_Seconds > 0) {
            if (SitOutLabel.IsNotNULL()) {
                SitOutLabel.Text = Language.Format("SITOUT_COUNTDOWN_TEXT", _Seconds);
            }
            --_Seconds;
            yield return new WaitForSeconds(1f);
        }

        if (this.ManualPlayer != null) {
            StopSitout();
            SetPanelStateForPlayerPhase(PokerPlayerPhase.BeforeFirstGame);
        }
    }

    /// <summary>
    /// Events that Poker.CheckEvent rejects are ignored. Leaving Sitout stops the countdown, so it
    /// cannot later force the before-first-game state over the new phase.
    /// </summary>
    protected virtual void EventSink_PlayerPhaseChanged(PlayerPhaseChangedEventArgs _Args) {
        if (!this.Poker.CheckEvent(_Args)) {
            return;
        }

        if (this.ManualPlayer != null) {
            if (_Args.PrevPhase == PokerPlayerPhase.Sitout) {
                StopSitout();
            }

            SetPanelStateForPlayerPhase(_Args.NewPhase);
        } else {
            Poker.LogError("ManualPlayer is null!");
        }
    }

    /// <summary>
    /// The handle is stored so StopSitout can cancel this countdown.
    /// </summary>
    void Poker_PlayerSitOut(int _Time) {
        this.m_SitoutTimeCorountine = StartCoroutine(this.CountdownCoroutine(_Time));
    }

    /// <summary>
    /// Asks the server for a timeout on the current table, identified by the session's table ID.
    /// </summary>
    protected override void TimeoutForTutorial() {
        GameClient.instance.Send(new Network.Packets.NeedTimeout(Poker.Session.Table.ID));
    }
}
