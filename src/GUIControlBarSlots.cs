/*
 * Builds and drives the bottom control bar of a slots screen: bet selection, balance and win
 * readouts, and the paytable, max bet, auto spin and spin buttons. Create lays out the bet panel
 * on the left, the win panel in the middle and the spin panel on the right, then sets every
 * button's enabled state. Button callbacks change the bet in steps taken from the m_Bets array, or
 * forward paytable, spin and stop requests to the Slots object. The owner pushes balance and win
 * values in through the public methods, and the readouts animate toward them. Coroutines run the
 * press-and-hold bet repeat and the fade of the win label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Layout constants are in UI units at full scale. CreatePanel multiplies the bet panel width and
/// the panel height by 0.9 on narrow screens.
/// </summary>
public class GUIControlBarSlots : UINode
{
    private const float CONTROL_BETPANEL_MARGIN = 9.0f;
    /// <summary>
    /// This margin is negative, so the background image reaches 5 units past each edge of the
    /// panel.
    /// </summary>
    private const float CONTROL_PANEL_BG_MARGIN = -5.0f;
    private const float CONTROL_PANEL_HEIGHT = 90.0f;
    private const float PAYTABLE_BUTTON_ASPECT = 81.0f / 80.0f;
    private const float BET_BUTTON_ASPECT = 0.642f;
    private const float BET_PANEL_WIDTH = 394.0f;
    private const float MULTIPLIER_PANEL_ASPECT = 7.0f;
    private const float MULTIPLIER_PANEL_MARGIN = 2.0f;
    private const float CHANGE_AMOUNT_ALPHA_DIRATION = 0.25f;
    private const float WIN_AMOUNT_ALPHA = 1.0f;
    private const float LAST_WIN_AMOUNT_ALPHA = 0.6f;

    private Slots m_Slots;
    private SlotsSoundStore m_SoundStore;

    /// <summary>
    /// Allowed bet values. ClampValue and DoAddBet/DoRemoveBet step through this array by index, so
    /// it has to be in ascending order.
    /// </summary>
    private long[] m_Bets;
    private int m_BetIndex;
    private long m_Bet;
    /// <summary>
    /// m_Balance is the amount shown. m_BalanceDeferred holds the newest value received while the
    /// balance is locked, and the display catches up with it on unlock.
    /// </summary>
    private long m_Balance;
    private long m_Win;
    private bool m_AutoSpin;
    private float m_ManualStopTime;
    private long m_BalanceDeferred;
    private bool m_BalanceLocked;
    private UIText m_BetAmount;
    private UIText m_BetMultiplierLabel;
    private UIText m_WinLabel;
    private string m_YouWinText;
    private string m_LastWinText;
    /// <summary>
    /// Time.time at which the win count-up and the fade-in are expected to finish. SetLastWin waits
    /// until this moment before dimming the label.
    /// </summary>
    private float m_LastWinTime;
    private UISlotsAmount m_WinAmount;
    private UISlotsAmount m_BalanceAmount;
    private UIMutableButton m_PaytableButton;
    private UIMutableButton m_AddBetButton;
    private UIMutableButton m_RemoveBetButton;
    private UIMutableButton m_MaxBetButton;
    private UIMutableToggleButton m_AutospinButton;
    private UISlotsSpinButton m_SpinButton;
    private UIAttributeColor m_WinColor;

    /// <summary>
    /// Handles of the running coroutines, kept so that a new run can stop the previous one first.
    /// </summary>
    private IEnumerator m_BetRepeatRoutine;
    private IEnumerator m_UpdateWinLabelRoutine;

    public static GUIControlBarSlots Create(UINode _Group, Rect _Rect, Slots _Slots, long[] _Bets, SlotsSoundStore _SoundStore)
    {
        GUIControlBarSlots instance = UITools.CreateObject<GUIControlBarSlots>(_Group, "GUIControlBarSlots");

        instance.Create(_Rect, _Slots, _Bets, _SoundStore);

        return instance;
    }

    /// <summary>
    /// The setter snaps any value to an allowed step, refreshes the bet readout and the multiplier
    /// label, and then re-evaluates the buttons. Setting the current value again does nothing.
    /// </summary>
    public long Bet
    {
        get { return this.m_Bet; }
        set
        {
            long newBet = ClampValue(value, this.m_Bets);
            if (newBet == this.m_Bet) { return; }

            this.m_Bet = newBet;
            // Array.IndexOf returns the first match, so if the array repeats a value the index
            // points at its first occurrence.
            this.m_BetIndex = Array.IndexOf(this.m_Bets, this.m_Bet);
            if (ExtensionUINode.IsNotNULL(this.m_BetAmount))
            {
                // The readout shows the bet times the slot's bet multiplier, for example bet 20
                // with multiplier 25 shows 500. Without a Slots object the multiplier is 0 and the
                // readout shows zero.
                int betMultiplier = ExtensionUINode.IsNotNULL(this.m_Slots) ? this.m_Slots.BetMultiplier : 0;

                this.m_BetAmount.Text = Utility.ToDisplayCurrencyString(this.m_Bet * betMultiplier, true, 2, false, false, true);
            }

            if (ExtensionUINode.IsNotNULL(this.m_BetMultiplierLabel))
            {
                this.m_BetMultiplierLabel.Text = Language.Format("SLOTS_BET_MULTIPLIER", this.m_BetIndex + 1);
            }

            UpdateButtonsStates();
        }
    }

    /// <summary>
    /// Turning auto spin on starts an auto spin at once. Turning it off only clears the flag, and
    /// the Slots side is left to stop spinning.
    /// </summary>
    public bool AutoSpin
    {
        get { return this.m_AutoSpin; }
        set
        {
            if (value == this.m_AutoSpin) { return; }

            this.m_AutoSpin = value;
            if (ExtensionUINode.IsNotNULL(this.m_Slots) && this.m_AutoSpin)
            {
                this.m_Slots.Spin(SlotsSpinType.AUTO_SPIN);
            }
        }
    }

    public UISlotsSpinButton SpinButton { get { return this.m_SpinButton; } }

    /// <summary>
    /// Amounts of zero or less are ignored, so the previous win stays on screen. The counter sound
    /// loops while the win amount counts up over 0.5 s and stops in the completion callback.
    /// </summary>
    public void SetWin(long _Amount)
    {
        if (_Amount <= 0L) { return; }

        this.m_Win = _Amount;
        if (ExtensionUINode.IsNotNULL(this.m_WinAmount))
        {
            // increase counter
            if (this.m_SoundStore != null)
            {
                this.m_SoundStore.PlaySlotsCounterLoop("slots_counter_loop");
            }

            this.m_WinAmount.SetAmount(_Amount, false, 0.5f, delegate ()
            {
                // stop counter sound
                if (this.m_SoundStore != null)
                {
                    this.m_SoundStore.PlaySlotsCounterStop();
                }
            });
        }

        if (this.m_WinColor != null)
        {
            // Switches the label to the "you win" text at full alpha with no delay.
            UpdateWinLabel(this.m_YouWinText, GUIControlBarSlots.WIN_AMOUNT_ALPHA, 0.0f);

            // 0.5 s for the count-up plus 0.5 s of slack for the fade. A win set at t=10 gives 11.
            this.m_LastWinTime = Time.time + 0.5f/*counter time*/ + 0.5f/*alpha time*/;
        }
    }

    /// <summary>
    /// Dims the win readout to the "last win" text at alpha 0.6. Called at t=10.3 after the win
    /// above, it waits the remaining 0.7 s first. It does nothing until a positive win has been
    /// set.
    /// </summary>
    public void SetLastWin()
    {
        if (this.m_Win == 0) { return; }

        if (this.m_WinColor != null)
        {
            UpdateWinLabel(this.m_LastWinText, GUIControlBarSlots.LAST_WIN_AMOUNT_ALPHA, Mathf.Max(0.0f, this.m_LastWinTime - Time.time));
        }
    }

    public void UpdateButtonsStates()
    {
        // A manual spin is allowed only when a Slots object exists, it reports CanSpin, no free
        // spin or second-chance spin is running, and the reels are idle.
        bool canSpin = ExtensionUINode.IsNotNULL(this.m_Slots) && this.m_Slots.CanSpin && !this.m_Slots.FreeSpinEnabled && !this.m_Slots.SecondChanceSpinEnabled && !this.m_Slots.IsSpinning;

        // paytable button
        if (ExtensionUINode.IsNotNULL(this.m_PaytableButton))
        {
            this.m_PaytableButton.SetActive(canSpin && !this.AutoSpin);
        }

        // bet buttons
        if (ExtensionUINode.IsNotNULL(this.m_RemoveBetButton))
        {
            // The minus button is disabled at the lowest step and the plus button at the highest
            // step. Both are also disabled while spinning or auto spinning.
            this.m_RemoveBetButton.SetActive((this.m_BetIndex > 0) && canSpin && !this.AutoSpin);
        }

        if (ExtensionUINode.IsNotNULL(this.m_AddBetButton))
        {
            this.m_AddBetButton.SetActive((this.m_BetIndex < this.m_Bets.Length - 1) && canSpin && !this.AutoSpin);
        }

        // autospin button
        if (ExtensionUINode.IsNotNULL(this.m_AutospinButton))
        {
            this.m_AutospinButton.SetToggled(this.AutoSpin);
            // Unlike the other buttons, the auto spin toggle stays enabled during a spin while
            // auto spin is on, so the player can switch it off mid-run.
            this.m_AutospinButton.SetActive(ExtensionUINode.IsNotNULL(this.m_Slots) && this.m_Slots.CanSpin && !this.m_Slots.FreeSpinEnabled && !this.m_Slots.SecondChanceSpinEnabled && (!this.m_Slots.IsSpinning || this.AutoSpin));

            // The half-active style marks auto spin as on or the reels as busy.
            if (this.AutoSpin || (ExtensionUINode.IsNotNULL(this.m_Slots) && this.m_Slots.IsSpinning))
            {
                this.m_AutospinButton.SetActiveStyle(UIRender.GetStyle("slots_control_autospin_button_halfactive"));
            }
            else
            {
                this.m_AutospinButton.SetActiveStyle(UIRender.GetStyle("slots_control_autospin_button_active"));
            }
        }

        // max bet button
        if (ExtensionUINode.IsNotNULL(this.m_MaxBetButton))
        {
            this.m_MaxBetButton.SetActive(canSpin && !this.AutoSpin);
        }

        // spin buttons
        if (ExtensionUINode.IsNotNULL(this.m_SpinButton))
        {
            // The spin button also stays enabled while the reels turn, because pressing it then
            // calls the stop delegate set up in CreateSpinPanel.
            this.m_SpinButton.SetActive((canSpin && !this.AutoSpin) || (ExtensionUINode.IsNotNULL(this.m_Slots) && this.m_Slots.IsSpinning));
        }
    }

    /// <summary>
    /// AddBalance and RemoveBalance ignore zero and otherwise pass the new total to SetBalance.
    /// </summary>
    public void AddBalance(long _Amount, bool _Instant = false)
    {
        if (_Amount == 0) { return; }

        this.SetBalance(this.m_Balance + _Amount, _Instant);
    }

    public void RemoveBalance(long _Amount, bool _Instant = false)
    {
        if (_Amount == 0) { return; }

        this.SetBalance(this.m_Balance - _Amount, _Instant);
    }

    /// <summary>
    /// Overwrites both the shown and the deferred balance, even while the balance is locked. With
    /// _Instant the readout gets a duration of -1 instead of the 0.5 s animation.
    /// </summary>
    public void SetBalance(long _Amount, bool _Instant = false)
    {
        if (_Amount == this.m_Balance) { return; }

        this.m_Balance = _Amount;
        this.m_BalanceDeferred = _Amount;
        if (ExtensionUINode.IsNotNULL(this.m_BalanceAmount))
        {
            this.m_BalanceAmount.SetAmount(this.m_Balance, true, _Instant ? -1.0f : 0.5f);
        }
    }

    /// <summary>
    /// Compares against the pending value when locked and against the shown value otherwise. While
    /// locked it only records the value. Unlocked, it updates the readout with a 0.5 s animation.
    /// </summary>
    public void SetBalanceDeferred(long _Amount)
    {
        long balance = this.m_BalanceLocked ? this.m_BalanceDeferred : this.m_Balance;
        if (_Amount == balance) { return; }

        if (this.m_BalanceLocked)
        {
            this.m_BalanceDeferred = _Amount;
        }
        else
        {
            this.m_Balance = _Amount;
            if (ExtensionUINode.IsNotNULL(this.m_BalanceAmount))
            {
                this.m_BalanceAmount.SetAmount(this.m_Balance, true, 0.5f);
            }
        }
    }

    /// <summary>
    /// Locking captures the current balance as the pending value. Unlocking clears the flag before
    /// the call below, so SetBalanceDeferred applies the pending value instead of storing it again.
    /// </summary>
    public void SetBalanceLocked(bool _Value)
    {
        if (_Value == this.m_BalanceLocked) { return; }

        this.m_BalanceLocked = _Value;
        if (this.m_BalanceLocked)
        {
            this.m_BalanceDeferred = this.m_Balance;
        }
        else
        {
            SetBalanceDeferred(this.m_BalanceDeferred);
        }
    }

    private void Create(UnityEngine.Rect _Rect, Slots _Slots, long[] _Bets, SlotsSoundStore _SoundStore)
    {
        // The base Create has to run first, because the panel layout reads RectInLCS.
        this.Create(_Rect);

        this.m_Slots = _Slots;
        this.m_SoundStore = _SoundStore;

        // A null bet list becomes a single zero bet, so index 0 and Length - 1 are always valid.
        this.m_Bets = _Bets ?? new long[1] { 0L };
        this.m_BetIndex = 0;
        // The fields are set directly. The readouts built next take their text from m_Bet and
        // m_BetIndex.
        this.m_Bet = this.m_Bets[0];

        this.CreateMenuPanel();
        this.CreatePanel();
    }

    private void CreateMenuPanel()
    {
        // Insets the menu area 8 units from the left, right and top edges and 0 from the bottom.
        UINode menuPanel = UINode.Create(this, "menu_panel", new RectOffset(8, 8, 8, 0).Remove(base.RectInLCS));
        menuPanel.OptimizeStrategy = UIOptimizeStrategy.Parallel;
    }

    private void CreatePanel()
    {
        float scaleFactor;
        UIStyle autospinToggleStyle;
        // On screens narrower than 1062 the bar is drawn at 90 % size. The padding of the auto
        // spin tick mark is scaled on a new UIStyle constructed from the named style.
        if (UICamera.width < 1062.0f) //ipad2 or less
        {
            scaleFactor = 0.9f;
            autospinToggleStyle = new UIStyle(UIRender.GetStyle("slots_control_button_toggle_mark"));
            autospinToggleStyle.Padding = new RectOffset(
                (int)(autospinToggleStyle.Padding.left * scaleFactor),
                (int)(autospinToggleStyle.Padding.right * scaleFactor),
                (int)(autospinToggleStyle.Padding.top * scaleFactor),
                (int)(autospinToggleStyle.Padding.bottom * scaleFactor));
        }
        else
        {
            scaleFactor = 1.0f;
            autospinToggleStyle = UIRender.GetStyle("slots_control_button_toggle_mark");
        }

        // 90 at full scale, 81 at 0.9.
        float panelHeight = GUIControlBarSlots.CONTROL_PANEL_HEIGHT * scaleFactor;

        // The panel spans the full width and sits on the bottom edge, at y = height - panelHeight.
        // The x expression always evaluates to 0.
        UINode panel = UINode.Create(
            this,
            "panel",
            new Rect(
                (this.RectInLCS.width - this.RectInLCS.width) / 2.0f,
                (this.RectInLCS.height - panelHeight),
                this.RectInLCS.width,
                panelHeight));

        float betPanelWidth = GUIControlBarSlots.BET_PANEL_WIDTH * scaleFactor;

        // control background
        UIImage.Create(
            panel,
            "background",
            new Rect(
                GUIControlBarSlots.CONTROL_PANEL_BG_MARGIN,
                GUIControlBarSlots.CONTROL_PANEL_BG_MARGIN,
                panel.RectInLCS.width - GUIControlBarSlots.CONTROL_PANEL_BG_MARGIN * 2.0f,
                panel.RectInLCS.height - GUIControlBarSlots.CONTROL_PANEL_BG_MARGIN * 2.0f),
            UIRender.GetStyle("slots_control_background"));

        // bet panel
        this.CreateBetPanel(
            panel,
            new Rect(
                GUIControlBarSlots.CONTROL_BETPANEL_MARGIN,
                GUIControlBarSlots.CONTROL_BETPANEL_MARGIN / 2.0f,
                betPanelWidth - GUIControlBarSlots.CONTROL_BETPANEL_MARGIN * 2.0f,
                panel.RectInLCS.height - GUIControlBarSlots.CONTROL_BETPANEL_MARGIN));

        // win panel
        this.CreateWinPanel(
            panel,
            new Rect(
                betPanelWidth - GUIControlBarSlots.CONTROL_BETPANEL_MARGIN / 2.0f,
                GUIControlBarSlots.CONTROL_BETPANEL_MARGIN * 2.0f + GUIControlBarSlots.CONTROL_PANEL_BG_MARGIN,
                panel.RectInLCS.width - (betPanelWidth * 2.0f - GUIControlBarSlots.CONTROL_BETPANEL_MARGIN),
                panel.RectInLCS.height - GUIControlBarSlots.CONTROL_BETPANEL_MARGIN * 4.0f - GUIControlBarSlots.CONTROL_PANEL_BG_MARGIN * 2.0f));

        // spin panel
        this.CreateSpinPanel(
            panel,
            new Rect(
                panel.RectInLCS.width - betPanelWidth + GUIControlBarSlots.CONTROL_BETPANEL_MARGIN,
                GUIControlBarSlots.CONTROL_BETPANEL_MARGIN / 2.0f,
                betPanelWidth - GUIControlBarSlots.CONTROL_BETPANEL_MARGIN * 2.0f,
                panel.RectInLCS.height - GUIControlBarSlots.CONTROL_BETPANEL_MARGIN),
            autospinToggleStyle);

        // Sets the starting enabled state once every button exists.
        this.UpdateButtonsStates();
    }

    /// <summary>
    /// Builds the left panel: paytable button, a container with the balance and bet readouts, the
    /// minus and plus bet buttons, and optionally the multiplier strip.
    /// </summary>
    private void CreateBetPanel(UINode _Group, Rect _Rect)
    {
        UINode betPanel = UINode.Create(
            _Group,
            "bet_panel",
            _Rect);

        // paytable button
        float paytableButtonWidth = betPanel.RectInLCS.height * GUIControlBarSlots.PAYTABLE_BUTTON_ASPECT;

        UIStyle foregroundStyle = UIRender.GetStyle("slots_control_button_light_active");

        this.m_PaytableButton = UIMutableButton.Create(
            betPanel,
            "paytable_button",
            new Rect(0.0f, 0.0f, paytableButtonWidth, betPanel.RectInLCS.height),
            delegate ()
            {
                // play paytable sound
                if (this.m_SoundStore != null)
                {
                    this.m_SoundStore.PlayPaytableClick();
                }

                if (ExtensionUINode.IsNotNULL(this.m_Slots))
                {
                    this.m_Slots.Paytable();
                }
            },
            foregroundStyle,
            UIRender.GetStyle("slots_control_button_disable"),
            UIRender.GetStyle("slots_control_info"));

        // bet panel
        float betWidth = betPanel.RectInLCS.height * GUIControlBarSlots.BET_BUTTON_ASPECT;
        // The container starts just after the paytable button and is 8 units shorter than the
        // panel at each end, 65 tall at full scale. The minus and plus buttons overlap its left
        // and right ends.
        Rect betRect = new Rect(
            paytableButtonWidth + GUIControlBarSlots.CONTROL_BETPANEL_MARGIN / 2.0f,
            8.0f,
            betPanel.RectInLCS.width - paytableButtonWidth - GUIControlBarSlots.CONTROL_BETPANEL_MARGIN,
            betPanel.RectInLCS.height - GUIControlBarSlots.CONTROL_BETPANEL_MARGIN * 2.0f + 2.0f);

        UINode betContainer = UINode.Create(
            betPanel,
            "bet_container",
            betRect);

        // Runs before the container background is created. The strip itself is placed above the
        // container.
        this.CreateMultiplierPanel(betContainer);

        UIStyle panelBackgroundStyle = UIRender.GetStyle("slots_control_foreground");
        UIImage.Create(betContainer, "background", betContainer.RectInLCS, panelBackgroundStyle);

        // balance
        UIStyle balanceBackgroundStyle = UIRender.GetStyle("slots_control_balance");
        // The balance strip takes the top 40 % of the container, and the bet row fills the rest.
        float balanceHeight = betRect.height / 2.5f;

        UIImage balanceBackground = UIImage.Create(
            betContainer,
            "background",
            new Rect(
                betWidth - GUIControlBarSlots.CONTROL_BETPANEL_MARGIN / 2.0f,
                0.0f,
                betRect.width - betWidth * 2.0f + GUIControlBarSlots.CONTROL_BETPANEL_MARGIN,
                balanceHeight),
            balanceBackgroundStyle);

        string balanceLabelString = Language.Get("SLOTS_BALANCE");
        // Labels take their natural width, capped at one third of the available width so the
        // amounts keep room.
        float balanceLabelWidth = Math.Min(balanceBackgroundStyle.CalcScreenWidth(balanceLabelString), balanceBackground.Rect.width / 3.0f);

        UIText.Create(
            balanceBackground,
            "balance_label", new Rect(0.0f, 0.0f, balanceLabelWidth, balanceBackground.RectInLCS.height),
            balanceLabelString,
            balanceBackgroundStyle);

        this.m_BalanceAmount = UISlotsAmount.Create(
            balanceBackground,
            "balance_amount",
            new Rect(balanceLabelWidth, 0.0f, balanceBackground.RectInLCS.width - balanceLabelWidth, balanceBackground.RectInLCS.height),
            UIRender.GetStyle("slots_control_balance_amount"),
            true);

        // bet
        UIStyle betBackgroundStyle = UIRender.GetStyle("slots_control_bet");
        string betLabelString = Language.Get("SLOTS_BET");
        float betLabelWidth = Math.Min(betBackgroundStyle.CalcScreenWidth(betLabelString), betContainer.Rect.width / 3.0f);

        UIText.Create(
            betContainer,
            "bet_label",
            new Rect(
                betWidth - GUIControlBarSlots.CONTROL_BETPANEL_MARGIN,
                balanceHeight,
                betLabelWidth,
                betContainer.RectInLCS.height - balanceHeight),
            betLabelString,
            betBackgroundStyle);

        // Uses the same multiplier as the Bet setter, so the first text matches what later bet
        // changes show.
        int betMultiplier = ExtensionUINode.IsNotNULL(this.m_Slots) ? this.m_Slots.BetMultiplier : 0;

        this.m_BetAmount = UIText.Create(
            betContainer,
            "bet_amount",
            new Rect(
                betWidth + betLabelWidth - GUIControlBarSlots.CONTROL_BETPANEL_MARGIN,
                balanceHeight,
                betContainer.RectInLCS.width - betLabelWidth - (betWidth - GUIControlBarSlots.CONTROL_BETPANEL_MARGIN) * 2.0f,
                betContainer.RectInLCS.height - balanceHeight),
            Utility.ToDisplayCurrencyString(this.m_Bet * betMultiplier, true, 2, false, false, true),
            UIRender.GetStyle("slots_control_bet_amount"));

        // remove bet button
        this.m_RemoveBetButton = UIMutableButton.Create(
            betPanel,
            "remove_bet_button",
            new Rect(paytableButtonWidth, 0.0f, betWidth, betPanel.RectInLCS.height),
            null,
            foregroundStyle,
            UIRender.GetStyle("slots_control_button_disable"),
            UIRender.GetStyle("slots_control_remove_bet"));

        // Holding the button repeats the step through BetRepeatRoutine, and release stops it. The
        // click delegate is null because the first step comes from the repeat routine.
        this.m_RemoveBetButton.TouchDown += delegate (UIEvent _Event)
        {
            this.StartBetRepeat(() => this.DoRemoveBet());
        };

        this.m_RemoveBetButton.TouchUp += delegate (UIEvent _Event)
        {
            this.StopBetRepeat();
        };

        // add bet button
        this.m_AddBetButton = UIMutableButton.Create(
            betPanel,
            "add_bet_button",
            new Rect(betPanel.RectInLCS.xMax - betWidth, 0.0f, betWidth, betPanel.RectInLCS.height),
            null,
            foregroundStyle,
            UIRender.GetStyle("slots_control_button_disable"),
            UIRender.GetStyle("slots_control_add_bet"));

        this.m_AddBetButton.TouchDown += delegate (UIEvent _Event)
        {
            this.StartBetRepeat(() => this.DoAddBet());
        };

        this.m_AddBetButton.TouchUp += delegate (UIEvent _Event)
        {
            this.StopBetRepeat();
        };
    }

    /// <summary>
    /// Shown only when a Slots object exists and it reports no paylines (LinesCount of 0 or less).
    /// The strip displays the bet step number.
    /// </summary>
    private void CreateMultiplierPanel(UINode _Group)
    {
        if (ExtensionUINode.IsNULL(this.m_Slots) || this.m_Slots.LinesCount > 0) { return; }

        const float panelAspect = MULTIPLIER_PANEL_ASPECT;
        const float margin = MULTIPLIER_PANEL_MARGIN;
        // The height is not scaled: 394 / 7 ≈ 56.3 units. The strip sits that far plus 2 above the
        // container.
        const float height = BET_PANEL_WIDTH / panelAspect;

        UINode multiplierPanel = UINode.Create(
            _Group,
            "multiplier_panel",
            new Rect(_Group.RectInLCS.x, _Group.RectInLCS.y - height - margin, _Group.RectInLCS.width, height));

        UIImage.Create(multiplierPanel, "background", multiplierPanel.RectInLCS, UIRender.GetStyle("slots_control_multiplier_background"));
        UIImage foreground = UIImage.Create(multiplierPanel, "foreground", new RectOffset(41, 41, 20, 8).Remove(multiplierPanel.RectInLCS), UIRender.GetStyle("slots_control_multiplier_foreground"));

        UIStyle multiplierLabelStyle = UIRender.GetStyle("slots_control_bet_multiplier_label");
        string multiplierLabelString = Language.Get("SLOTS_BET_MULTIPLIER_LABEL");
        // The caption is capped at 66 % of the foreground width, and the value takes the
        // remainder.
        float multiplierLabelWidth = Math.Min(multiplierLabelStyle.CalcScreenWidth(multiplierLabelString), foreground.RectInLCS.width * 0.66f);

        UIText.Create(
            foreground,
            "bet_multiplier_label",
            new Rect(0, 0, multiplierLabelWidth, foreground.RectInLCS.height),
            multiplierLabelString,
            multiplierLabelStyle);

        this.m_BetMultiplierLabel = UIText.Create(
            foreground,
            "bet_multiplier_value",
            new Rect(multiplierLabelWidth, 0, foreground.RectInLCS.width - multiplierLabelWidth, foreground.RectInLCS.height),
            Language.Format("SLOTS_BET_MULTIPLIER", this.m_BetIndex + 1),
            UIRender.GetStyle("slots_control_bet_multiplier_value"));
    }

    private void CreateWinPanel(UINode _Group, Rect _Rect)
    {
        this.m_YouWinText = Language.Get("SLOTS_YOU_WIN");
        this.m_LastWinText = Language.Get("SLOTS_LAST_WIN");

        UINode winPanel = UINode.Create(_Group, "win_panel", _Rect);

        UINode winContainer = UINode.Create(
            winPanel,
            "win_container",
            new Rect(0.0f, 0.0f, winPanel.RectInLCS.width, winPanel.RectInLCS.height));

        // background
        UIStyle backgroundStyle = UIRender.GetStyle("slots_control_foreground");
        UIImage.Create(winContainer, "background", winContainer.RectInLCS, backgroundStyle);

        // win label
        float winLabelHeight = winContainer.RectInLCS.height * 0.4f;

        UIStyle winLabelStyle = UIRender.GetStyle("slots_control_bet");
        this.m_WinLabel = UIText.Create(
            winContainer,
            "win_label",
            new Rect(winContainer.RectInLCS.x, winContainer.RectInLCS.y, winContainer.RectInLCS.width, winLabelHeight),
            this.m_YouWinText,
            winLabelStyle);

        // win amount
        this.m_WinAmount = UISlotsAmount.Create(
            winContainer,
            "win_amount",
            new Rect(winContainer.RectInLCS.x, winContainer.RectInLCS.y + winLabelHeight, winContainer.RectInLCS.width, winContainer.RectInLCS.height - winLabelHeight),
            UIRender.GetStyle("slots_control_win_amount"),
            true);

        // Attaches the color attribute that UpdateWinLabelRoutine fades. It starts fully opaque.
        this.m_WinAmount.EnableAttribute(this.m_WinColor = new UIAttributeColor(this.m_WinAmount));
        this.m_WinColor.Alpha = WIN_AMOUNT_ALPHA;
    }

    private void CreateSpinPanel(UINode _Group, Rect _Rect, UIStyle _AutoSpinToggleStyle)
    {
        UINode spinPanel = UINode.Create(
            _Group,
            "spin_panel",
            _Rect);

        // Splits the width 45 % spin, 24 % max bet and 31 % auto spin. At width 376 that is 169.2,
        // 90.24 and 116.56. The max bet button uses the 24 % variable and the auto spin button
        // uses the remainder.
        float spinButtonWidth = spinPanel.RectInLCS.width * 0.45f;
        float autospinButtonWidth = spinPanel.RectInLCS.width * 0.24f;
        float maxbetButtonWidth = spinPanel.RectInLCS.width - spinButtonWidth - autospinButtonWidth;

        // max bet button
        this.m_MaxBetButton = UIMutableButton.Create(
            spinPanel,
            "max_bet_button",
            new Rect(0.0f, 0.0f, autospinButtonWidth, spinPanel.RectInLCS.height),
            this.DoMaxBet,
            UIRender.GetStyle("slots_control_button_light_active"),
            UIRender.GetStyle("slots_control_button_disable"),
            null,
            Language.Get("SLOTS_MAX_BET"));

        // autospin button
        this.m_AutospinButton = UIMutableToggleButton.Create(
            spinPanel,
            "auto_spin_button",
            new Rect(autospinButtonWidth, 0.0f, maxbetButtonWidth, spinPanel.RectInLCS.height),
            delegate (bool _Value)
            {
                if (this.m_SoundStore != null)
                {
                    this.m_SoundStore.PlayAutospinClick();
                }
                // Going through the property means switching the toggle on starts an auto spin
                // right away.
                this.AutoSpin = _Value;
            },
            UIRender.GetStyle("slots_control_autospin_button_active"),
            UIRender.GetStyle("slots_control_autospin_button_disable"),
            UIStyle.none,
            _AutoSpinToggleStyle,
            this.AutoSpin,
            Language.Get("SLOTS_AUTO_SPIN"));

        // spin button
        this.m_SpinButton = UISlotsSpinButton.Create(
            spinPanel,
            "spin_button",
            new Rect(spinPanel.RectInLCS.width - spinButtonWidth, 0.0f, spinButtonWidth, spinPanel.RectInLCS.height),
            delegate ()
            {
                // play spin sound
                if (this.m_SoundStore != null)
                {
                    this.m_SoundStore.PlaySpinClick();
                }

                if (ExtensionUINode.IsNotNULL(this.m_Slots))
                {
                    this.m_Slots.Spin(SlotsSpinType.REGULAR_SPIN);
                }
            },
            delegate ()
            {
                if (this.m_SoundStore != null)
                {
                    this.m_SoundStore.PlayStopClick();
                }

                if (ExtensionUINode.IsNotNULL(this.m_Slots))
                {
                    this.m_Slots.StopSpin();
                }
            });
    }

    /// <summary>
    /// Stops any fade still running, so the latest call decides the final text and alpha.
    /// </summary>
    private void UpdateWinLabel(string _Text, float _Alpha, float _Delay)
    {
        if (this.m_UpdateWinLabelRoutine != null)
        {
            StopCoroutine(this.m_UpdateWinLabelRoutine);
            this.m_UpdateWinLabelRoutine = null;
        }

        this.m_UpdateWinLabelRoutine = UpdateWinLabelRoutine(_Text, _Alpha, _Delay);
        StartCoroutine(this.m_UpdateWinLabelRoutine);
    }

    private IEnumerator UpdateWinLabelRoutine(string _Text, float _Alpha, float _Delay)
    {
        // Delays of zero or less skip the wait and change the text within the same call.
        if (_Delay > float.Epsilon)
        {
            yield return new WaitForSeconds(_Delay);
        }

        if (ExtensionUINode.IsNotNULL(this.m_WinLabel))
        {
            this.m_WinLabel.Text = _Text;
        }

        // The fade starts from the current alpha, so an interrupted fade continues smoothly. It
        // runs frame by frame over 0.25 s.
        float sourceAlpha = this.m_WinColor.Alpha;

        float time = 0.0f;
        while (time < CHANGE_AMOUNT_ALPHA_DIRATION)
        {
            yield return null;

            time += Time.deltaTime;

            this.m_WinColor.Alpha = Mathf.Lerp(sourceAlpha, _Alpha, time / CHANGE_AMOUNT_ALPHA_DIRATION);
        }

        // The loop can exit before the ratio reaches 1, so the target alpha is assigned exactly at
        // the end.
        this.m_WinColor.Alpha = _Alpha;
    }

    private void StartBetRepeat(Action _Action)
    {
        this.StopBetRepeat();

        this.m_BetRepeatRoutine = BetRepeatRoutine(_Action);
        StartCoroutine(this.m_BetRepeatRoutine);
    }

    private void StopBetRepeat()
    {
        if (this.m_BetRepeatRoutine == null) { return; }

        StopCoroutine(this.m_BetRepeatRoutine);
        this.m_BetRepeatRoutine = null;
    }

    /// <summary>
    /// Fires the action at once, then after 0.35 s, then twice at 0.2 s, four times at 0.1 s, eight
    /// at 0.05 s, sixteen at 0.025 s and every 0.01 s after that. It runs until StopBetRepeat is
    /// called, on release or when a limit is reached.
    /// </summary>
    private IEnumerator BetRepeatRoutine(Action _Action)
    {
        if (_Action == null) { yield break; }

        uint count = 0u;
        while (true)
        {
            if (count >= 32u)
            {
                yield return new WaitForSeconds(0.01f);
            }
            else if (count >= 16u)
            {
                yield return new WaitForSeconds(0.025f);
            }
            else if (count >= 8u)
            {
                yield return new WaitForSeconds(0.05f);
            }
            else if (count >= 4u)
            {
                yield return new WaitForSeconds(0.1f);
            }
            else if (count >= 2u)
            {
                yield return new WaitForSeconds(0.2f);
            }
            else if (count >= 1u)
            {
                yield return new WaitForSeconds(0.35f);
            }

            _Action();
            count++;
        }
    }

    /// <summary>
    /// Ignored while the reels spin. The next index is clamped to the last step, so at the top step
    /// newBet equals the current bet. That ends the repeat and plays the limit sound instead.
    /// </summary>
    private void DoAddBet()
    {
        if (ExtensionUINode.IsNotNULL(this.m_Slots) && this.m_Slots.IsSpinning) { return; }

        long newBet = this.m_Bets[Math.Min(this.m_BetIndex + 1, this.m_Bets.Length - 1)];
        if (newBet == this.Bet)
        {
            // stop repeating
            this.StopBetRepeat();

            // play bet limit sound here
            if (this.m_SoundStore != null)
            {
                this.m_SoundStore.PlayBetLimitClick();
            }
            return;
        }

        // play add bet sound
        if (this.m_SoundStore != null)
        {
            this.m_SoundStore.PlayAddBetClick();
        }

        // Goes through the setter so the readouts and button states update.
        this.Bet = newBet;
        StatisticManager.LogSlotsAddBetClicked(this.m_Slots.SlotsType, this.m_Slots.CategoryID, this.Bet);

        this.m_Slots.ShowBetTutorial(newBet);
    }

    private void DoRemoveBet()
    {
        if (ExtensionUINode.IsNotNULL(this.m_Slots) && this.m_Slots.IsSpinning) { return; }

        // Mirror of DoAddBet: clamping at index 0 detects the lowest step.
        long newBet = this.m_Bets[Math.Max(this.m_BetIndex - 1, 0)];
        if (newBet == this.Bet)
        {
            // stop repeating
            this.StopBetRepeat();

            // play bet limit sound here
            if (this.m_SoundStore != null)
            {
                this.m_SoundStore.PlayBetLimitClick();
            }
            return;
        }

        // play remove bet sound
        if (this.m_SoundStore != null)
        {
            this.m_SoundStore.PlayRemoveBetClick();
        }

        this.Bet = newBet;
        StatisticManager.LogSlotsRemoveBetClicked(this.m_Slots.SlotsType, this.m_Slots.CategoryID, this.Bet);

        this.m_Slots.ShowBetTutorial(newBet);
    }

    /// <summary>
    /// Sets the highest step the balance can cover, then spins immediately. With steps {10, 20,
    /// 50}, balance 700 and multiplier 20, 700 / 20 = 35, and the setter rounds it down to 20.
    /// </summary>
    private void DoMaxBet()
    {
        if (ExtensionUINode.IsNotNULL(this.m_Slots) && this.m_Slots.IsSpinning) { return; }

        // play max bet sound
        if (this.m_SoundStore != null)
        {
            this.m_SoundStore.PlayMaxBetClick();
        }

        this.Bet = this.m_Balance / this.m_Slots.BetMultiplier;
        StatisticManager.LogSlotsMaxBetClicked(this.m_Slots.SlotsType, this.m_Slots.CategoryID, this.Bet);

        if (ExtensionUINode.IsNotNULL(this.m_Slots))
        {
            this.m_Slots.Spin(SlotsSpinType.REGULAR_SPIN);
        }
    }

    /// <summary>
    /// Returns the value unchanged for a null or empty array. It clamps to the first and last
    /// entries. Otherwise TakeWhile collects the leading entries that are not above the value and
    /// takes their maximum, which is the step at or just below it. This relies on ascending order.
    /// </summary>
    private long ClampValue(long _Value, long[] _Values)
    {
        if (_Values == null || _Values.Length == 0) { return _Value; }
        if (_Value < _Values[0]) { return _Values[0]; }
        if (_Value > _Values[_Values.Length - 1]) { return _Values[_Values.Length - 1]; }

        return _Values.TakeWhile(_V => _V <= _Value).Max();
    }
}
