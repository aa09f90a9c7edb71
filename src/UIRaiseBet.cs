/*
 * Provides a vertical slider for picking a raise or bet amount between a minimum and a maximum,
 * and passes the chosen, rounded amount to a confirm callback. The static Create picks a concrete
 * subclass, whose overrides supply every rect and style. The instance Create then builds the child
 * nodes and leaves the control hidden. Show loads the range and default value and activates the
 * control. Dragging updates Val through a square-root curve, and ChipsRound rounds Val to two
 * significant figures for the labels and for confirmation. Releasing the slider starts a
 * three-second countdown that Update turns into an automatic Confirm; any later value change
 * cancels it, and a touch released outside the allowed area closes the control without confirming.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class UIRaiseBet : UINode
{
    /// <summary>
    /// Initial means nothing has been dragged yet. Fast means the slider is being dragged directly,
    /// and a touch-up confirms at once. Normal means the slider was released and the auto-confirm
    /// countdown runs.
    /// </summary>
    public enum State
    {
        Initial,
        Fast,
        Normal,
    }

    /// <summary>
    /// Selects which value balloon is visible: the tappable confirm balloon under an idle thumb,
    /// the plain value balloon while dragging, or the all-in/max balloon when the value sits at
    /// Max.
    /// </summary>
    private enum BalloonType
    {
        Unpressed,
        Pressed,
        AllIn
    }

    /// <summary>
    /// Maps a raw amount to the amount that is displayed and confirmed; Create assigns the default
    /// two-significant-digit rounding.
    /// </summary>
    public delegate double ChipsRoundEventHandler(double _Amount);

    /// <summary>
    /// Seconds between the slider being released (or the state becoming Normal) and the automatic
    /// Confirm in Update.
    /// </summary>
    private const float DELAY_TO_INPIT = 3f;
    /// <summary>
    /// ProduceGlow adds one star per this many seconds over ALLIN_GLOWING_FRAME_DURATION, so about
    /// 20 stars per all-in display.
    /// </summary>
    private const float ALLIN_GLOWING_FRAME_STAR_APPEARING_DELAY = 0.05f;
    private const float ALLIN_GLOWING_FRAME_DURATION = 1f;        // Used only for all-in glowing frame animation
    /// <summary>
    /// Minimum gap in seconds between two tick sounds, compared against m_LastClickSound.
    /// </summary>
    private const float CLICK_SOUND_DELAY = 0.05f;

    private Action<double> m_Confirm;
    private Action m_Hide;

    /// <summary>
    /// Time.time at which Update confirms automatically; null means no countdown is running.
    /// </summary>
    private float? m_DeadlineTime;
    private State m_State = State.Initial;

    private UINode m_Background;

    private UINode m_SliderEmpty;
    private UINode m_TransferPressedLeft;
    private UINode m_TransferPressedRight;
    private UINode m_TransferAllInLeft;
    private UINode m_AllinStars;
    private UINode m_TransferAllInRight;
    private UINode m_TransferUnpressed;
    private UIButton m_ConfirmButton;

    private UILabel m_Min;
    private UILabel m_Max;

    private BalloonType m_BalloonType = BalloonType.Unpressed;
    /// <summary>
    /// Set while a drag is outside IsPositionAcceptable. It hides the slider and balloons, and it
    /// makes the next touch-up close the control without confirming.
    /// </summary>
    private bool m_TransferHidden = false;
    private float m_LastClickSound;

    //
    // Abstract and virtual members
    //

    protected abstract Rect SliderRect { get; }
    protected abstract Rect TransferPressedRect { get; }
    protected abstract Rect TransferUnpressedRect { get; }

    protected abstract Rect MinValueRect { get; }
    protected abstract Rect MaxValueRect { get; }

    protected abstract Rect ValueRectLeft { get; }
    protected abstract Rect ValueRectRight { get; }

    protected abstract UIStyle RaiseBackgroundStyle { get; }
    protected abstract UIStyle MinMaxValueStyle { get; }

    protected abstract UIStyle SliderStyle { get; }
    protected abstract UIStyle SliderThumbStyle { get; }

    protected abstract UIStyle ValueLeftStyle { get; }
    protected abstract UIStyle ValueRightStyle { get; }

    protected abstract UIStyle BalloonStyle { get; }
    protected abstract UIStyle UnpressedLabelStyle { get; }
    protected abstract UIStyle AllinBalloonStyle { get; }

    protected abstract UIStyle UnpressedBackgroundStyle { get; }

    protected abstract UIStyle SliderFullStyle { get; }
    protected abstract UIStyle SliderEmptyStyle { get; }

    protected UIRaiseBet() { }

    /// <summary>
    /// Returns null and builds nothing when _GameID is neither BLACKJACK nor POKER. AppConfig.IS_HD
    /// only chooses between the two layout variants for each game.
    /// </summary>
    public static UIRaiseBet Create(
        UINode _Group,
        string _ID,
        Rect _Rect,
        Action<double> _Confirm,
        Action _Hide,
        GameID _GameID,
        UIButton _ConfirmButton = null)
    {
        UIRaiseBet _raiseBet = null;

        if (AppConfig.IS_HD)
        {
            if (_GameID == GameID.BLACKJACK)
            {
                _raiseBet = UITools.CreateObject<UIRaiseBetHDBlackjack>(_Group, _ID);
            }

            if (_GameID == GameID.POKER)
            {
                _raiseBet = UITools.CreateObject<UIRaiseBetHD>(_Group, _ID);
            }
        }
        else
        {
            if (_GameID == GameID.BLACKJACK)
            {
                _raiseBet = UITools.CreateObject<UIRaiseBetSDBlackjack>(_Group, _ID);
            }

            if (_GameID == GameID.POKER)
            {
                _raiseBet = UITools.CreateObject<UIRaiseBetSD>(_Group, _ID);
            }
        }

        if (_raiseBet.IsNotNULL())
        {
            _raiseBet.Create(_Rect, _Confirm, _Hide, _ConfirmButton);
        }

        return _raiseBet;
    }

    /// <summary>
    /// Language key that is formatted with the currency string of RoundedAmount for the balloon
    /// labels.
    /// </summary>
    protected virtual string RaiseValueKey
    {
        get { return "POKER_PANEL_RAISE"; }
    }

    /// <summary>
    /// Extra height added to the background for the all-in balloon; the subclasses shift their
    /// slider and max label down by the same amount.
    /// </summary>
    public static float AllinButtonExtension
    {
        get { return 36.0f; }
    }

    /// <summary>
    /// When true, the all-in balloon shows the "max" text instead of the all-in text.
    /// </summary>
    protected virtual bool ShowMaxTransfer
    {
        get { return false; }
    }

    protected virtual string InitialRaiseButtonLanguageKey
    {
        get { return "POKER_PANEL_RAISE_DEFAULT"; }
    }

    public State CurrentState
    {
        get { return m_State; }

        // The side effects run before m_State is stored, so ShowValue and UpdateVal, when reached
        // from here, still read the previous state through CurrentState.
        set
        {
            switch (value)
            {
                case State.Fast:
                    ShowPressValue();
                    Slider.UseControl();
                    break;
                case State.Normal:
                    ShowUnpressValue();
                    // Starts the auto-confirm countdown that Update watches.
                    m_DeadlineTime = DELAY_TO_INPIT + Time.time;
                    if (m_ConfirmButton.IsNotNULL())
                    {
                        m_ConfirmButton.Text = ConfirmButtonUpperCase ? Language.Get("POKER_PANEL_RAISE_CONFIRM").ToUpperInvariant() : Language.Get("POKER_PANEL_RAISE_CONFIRM");
                    }
                    break;
                // Undoes everything that Fast, Normal or an out-of-area drag can leave behind: the
                // countdown, the hidden slider, tinted labels and the confirm-button text.
                case State.Initial:
                    m_DeadlineTime = null;
                    m_TransferHidden = false;
                    ShowValue(BalloonType.Unpressed);

                    Slider.Control.gameObject.SetActive(true);

                    if (TransferPressedLabel.IsNotNULL())
                    {
                        TransferPressedLabel.Color = Color.white;
                    }

                    if (TransferUnpressedLabel.IsNotNULL())
                    {
                        TransferUnpressedLabel.Color = Color.white;
                    }

                    if (m_ConfirmButton.IsNotNULL())
                    {
                        m_ConfirmButton.Text = ConfirmButtonUpperCase ? Language.Get(InitialRaiseButtonLanguageKey).ToUpperInvariant() : Language.Get(InitialRaiseButtonLanguageKey);
                    }
                    break;
                default:
                    Print.LogError("Uknonwn raise control state: " + value);
                    break;
            }
            m_State = value;
        }
    }

    protected ChipsRoundEventHandler ChipsRound { get; set; }
    /// <summary>
    /// Val passed through ChipsRound. The labels show this value and the confirm callback receives
    /// it, not the raw Val.
    /// </summary>
    public double RoundedAmount { get { return ChipsRound(Val); } }

    public double Min { get; private set; }
    public double Max { get; private set; }
    public bool MaxIsAllMoney { get; private set; }
    /// <summary>
    /// Value at the slider midpoint. Because PercentToVal squares the percent, this is Min*0.75 +
    /// Max*0.25, for example 257.5 for Min 10 and Max 1000.
    /// </summary>
    public double Center { get { return this.PercentToVal(0.5f); } }
    protected double Val { get; set; }

    /// <summary>
    /// Inverted slider position: 0 when Val equals Max and 1 when Val equals Min. The fill geometry
    /// and the all-in check read this, and the setter inverts it back before converting.
    /// </summary>
    public double PercentValue
    {
        get { return 1.0 - this.ValToPercent(Val); }
        set { this.UpdateVal(PercentToVal(1.0 - value)); }
    }

    public UISlider Slider { get; set; }

    protected UINode TransferPressed { get; set; }
    protected UILabel TransferPressedLabel { get; set; }

    protected UINode TransferAllIn { get; set; }
    protected UILabel TransferAllInLabel { get; set; }

    protected UINode TransferUnpressed { get; set; }
    protected UILabel TransferUnpressedLabel { get; set; }

    protected UINode SliderEmptyClip { get; set; }

    protected UINode SliderFullClip { get; set; }
    protected UIImage SliderFull { get; set; }
    protected UIImage SliderEmpty { get; set; }

    protected virtual bool ConfirmButtonUpperCase { get { return false; } }

    /// <summary>
    /// The node's own rect, enlarged by AllinButtonExtension through RectOffs.
    /// </summary>
    private Rect BackgroundRect
    {
        get { return new RectOffs(0.0f, 0.0f, AllinButtonExtension, 0.0f).Add(RectInLCS); }
    }

    /// <summary>
    /// Clip window for the filled part of the track. With track length L = SliderRect.height -
    /// ThumbHeight, the window starts L*PercentValue past the track start and is L*(1-PercentValue)
    /// long. For L 200 and PercentValue 0.25 it starts 50 in and is 150 long; at Max it covers the
    /// whole track.
    /// </summary>
    protected Rect SliderFullClipRect
    {
        get
        {
            return new Rect(
                SliderRect.x + (SliderRect.width / 2.0f - SliderEmptyStyle.SpriteSize.width / 2.0f),
                SliderRect.y + this.ThumbHeight / 2.0f + (SliderRect.height - this.ThumbHeight) * (float)PercentValue,
                SliderEmptyStyle.SpriteSize.width,
                (SliderRect.height - this.ThumbHeight) * (float)(1.0 - PercentValue));
        }
    }

    protected Rect SliderEmptyClipRect
    {
        get
        {
            return new Rect(
                SliderRect.x + SliderRect.width / 2.0f - SliderEmptyStyle.SpriteSize.width / 2.0f,
                SliderRect.y + this.ThumbHeight / 2.0f,
                SliderEmptyStyle.SpriteSize.width,
                (SliderRect.height - this.ThumbHeight) * (float)PercentValue);
        }
    }

    /// <summary>
    /// Position of the full sprite inside the clip, shifted back by the same L*PercentValue (-50 in
    /// the example above). This keeps the sprite aligned with the track while the clip reveals only
    /// part of it.
    /// </summary>
    protected Rect SliderFullRect
    {
        get { return new Rect(0.0f, -(SliderRect.height - this.ThumbHeight) * (float)PercentValue, SliderEmptyStyle.SpriteSize.width, SliderRect.height - this.ThumbHeight); }
    }

    /// <summary>
    /// The whole track, centered horizontally on SliderRect and shortened by half the thumb height
    /// at each end.
    /// </summary>
    protected Rect SliderEmptyRect
    {
        get
        {
            return new Rect(
                SliderRect.x + SliderRect.width / 2.0f - SliderEmptyStyle.SpriteSize.width / 2.0f,
                SliderRect.y + this.ThumbHeight / 2.0f,
                SliderEmptyStyle.SpriteSize.width,
                SliderRect.height - this.ThumbHeight);
        }
    }

    protected virtual UIStyle TransferAllInLeftStyle
    {
        get { return UIRender.GetStyle("raise_balloon_allin_background_left"); }
    }

    protected virtual UIStyle TransferAllInRightStyle
    {
        get { return UIRender.GetStyle("raise_balloon_allin_background_right"); }
    }

    /// <summary>
    /// Subtracted from the track length everywhere, so the fill ends at the thumb's center and not
    /// at the slider's edges.
    /// </summary>
    protected float ThumbHeight
    {
        get { return SliderThumbStyle.SpriteSize.height; }
    }

    protected RectOffset SliderPadding
    {
        get { return SliderStyle.Padding; }
    }

    /// <summary>
    /// Must run once before Show. The children are built in a dependent order; for example, the HD
    /// ValueRectLeft reads TransferPressed, so TransferPressed is created before its left and right
    /// halves.
    /// </summary>
    public virtual void Create(Rect _Rect, Action<double> _Confirm, Action _Hide, UIButton _ConfirmButton)
    {
        base.Create(_Rect);

        m_Confirm = _Confirm;
        m_Hide = _Hide;
        m_ConfirmButton = _ConfirmButton;

        // Keeps two significant digits. For 257.5, the exponent is floor(log10) - 1 = 1 and the
        // factor is 10; 25.75 rounds to 26, giving 260. For 7.3 the factor is 0.1, so the value
        // stays 7.3 until the final Math.Round makes it 7. Min and Max pass through unchanged, and
        // other results are clamped to them. Math.Round rounds halves to even. Min and Max are
        // read at call time, so the rounding follows later Show calls.
        ChipsRound = (_Amount) =>
        {
            if (_Amount == Min) return Min;
            if (_Amount == Max) return Max;

            var _Exp = Math.Floor(Math.Log10(_Amount)) - 1.0;
            var _Factor = Math.Pow(10, _Exp);
            _Amount /= _Factor;
            _Amount = Math.Round(_Amount);
            _Amount *= _Factor;
            _Amount = Math.Min(Max, Math.Max(Min, _Amount));
            _Amount = Math.Round(_Amount);
            return _Amount;
        };
        m_Background = UIImage.Create(this, "raise_background", BackgroundRect, RaiseBackgroundStyle, false);
        // Min and Max are still 0 here; Show rewrites both labels.
        m_Min = UILabel.Create(this, "min_value", MinValueRect, "$" + Utility.CashToCompactString(Min), MinMaxValueStyle);
        m_Max = UILabel.Create(this, "max_value", MaxValueRect, "$" + Utility.CashToCompactString(Max), MinMaxValueStyle);

        m_SliderEmpty = UIImage.Create(this, "slider_empty", SliderEmptyRect, SliderEmptyStyle, false);
        SliderFullClip = UINode.Create(this, "slider_full_clip", SliderFullClipRect, false);
        SliderFullClip.EnableAttribute(UIAttributeClipping.ID, true);
        // The slider runs from 0 to 1 and starts at 0.5; it holds the square-root fraction from
        // ValToPercent, not PercentValue. The drag callback passes false so the clamped value is
        // not written back to the slider during the drag.
        Slider = UISlider.Create(this, "slider", SliderRect, 0.5f, 0.0f, 1.0f,
            SliderStyle, SliderThumbStyle,
            (_Percent) =>
            {
                ShowPressValue();
                this.UpdateVal(PercentToVal(_Percent), false);
            }, SliderLayout.Vertical);

        // On release, shows the confirm balloon and restarts the countdown; UpdateVal(double)
        // cleared any earlier countdown while dragging.
        Slider.OnChangeCompleted += (value) =>
        {
            ShowUnpressValue();
            m_DeadlineTime = DELAY_TO_INPIT + Time.time;
        };

        // Used by both tappable balloons. Unlike Confirm, it leaves UIRender.HotControl unchanged.
        System.Action ConfirmDialog = () =>
        {
            Hide();
            if (m_Confirm != null)
                m_Confirm(RoundedAmount);
        };

        TransferPressed = UINode.Create(this, "transfer_value_pressed", TransferPressedRect, false);

        m_TransferPressedLeft = UIImage.Create(TransferPressed, "transfer_value_pressed_left", ValueRectLeft, ValueLeftStyle, false);
        m_TransferPressedRight = UIImage.Create(TransferPressed, "transfer_value_pressed_right", ValueRectRight, ValueRightStyle, false);

        TransferPressedLabel = UILabel.Create(TransferPressed, "transfer_value_pressed_label", TransferPressed.RectInLCS, String.Empty, BalloonStyle);

        TransferAllIn = UINode.Create(this, "transfer_value_AllIn", TransferPressedRect, false);
        
        m_TransferAllInLeft = UIImage.Create(TransferAllIn, "transfer_value_alin_left", ValueRectLeft, TransferAllInLeftStyle, false);
        m_TransferAllInRight = UIImage.Create(TransferAllIn, "transfer_value_allin_right", ValueRectRight, TransferAllInRightStyle, false);

        // The all-in label is a button, so tapping the all-in balloon confirms.
        TransferAllInLabel = UIButton.Create(TransferAllIn, "transfer_value_allin_label", TransferAllIn.RectInLCS, String.Empty,
        AllinBalloonStyle, ConfirmDialog);

        TransferUnpressed = UINode.Create(this, "transfer_value_unpressed", TransferUnpressedRect, false);
        m_TransferUnpressed = UIImage.Create(TransferUnpressed, "transfer_value_unpressed_background", TransferUnpressed.RectInLCS, UnpressedBackgroundStyle, false);

        // In the idle state, the value balloon itself is the confirm button.
        TransferUnpressedLabel = UIButton.Create(TransferUnpressed, "button_confirm", TransferUnpressed.RectInLCS, String.Empty, UnpressedLabelStyle, ConfirmDialog);

        // Runs before SliderFull exists; UpdateTransferVisibility skips SliderFull while it is
        // null.
        ShowPressValue();
        SliderEmpty = null;
        SliderFull = UIImage.Create(SliderFullClip, "slider_full", SliderFullRect, SliderFullStyle);
        // Muted first sync of the labels and fill rects, done while Min and Max are still 0.
        this.UpdateVal(true, true);

        TransferUnpressed.TouchOffset = TouchOffset;
        TransferUnpressedLabel.TouchOffset = TouchOffset;

        // The control starts hidden; Hide also fires the _Hide callback.
        Hide();
    }

    /// <summary>
    /// Re-applies the same derived rects that Create used, because they all depend on RectInLCS.
    /// The children are null until Create builds them, so each one is checked first.
    /// </summary>
    protected override void UpdateSizes(Rect _Prev, Rect _New)
    {
        base.UpdateSizes(_Prev, _New);

        if (m_Background.IsNotNULL())
        {
            m_Background.Rect = BackgroundRect;
        }

        if (m_Min.IsNotNULL())
        {
            m_Min.Rect = MinValueRect;
        }

        if (m_Max.IsNotNULL())
        {
            m_Max.Rect = MaxValueRect;
        }

        if (m_SliderEmpty.IsNotNULL())
        {
            m_SliderEmpty.Rect = SliderEmptyRect;
        }

        if (SliderFullClip.IsNotNULL())
        {
            SliderFullClip.Rect = SliderFullClipRect;
        }

        if (Slider.IsNotNULL())
        {
            Slider.ResizeControl(SliderRect);
        }

        if (TransferPressed.IsNotNULL())
        {
            TransferPressed.Rect = TransferPressedRect;
        }

        if (m_TransferPressedLeft.IsNotNULL())
        {
            m_TransferPressedLeft.Rect = ValueRectLeft;
        }

        if (m_TransferPressedRight.IsNotNULL())
        {
            m_TransferPressedRight.Rect = ValueRectRight;
        }

        if (TransferPressedLabel.IsNotNULL())
        {
            TransferPressedLabel.Rect = TransferPressed.RectInLCS;
        }

        if (TransferAllIn.IsNotNULL())
        {
            TransferAllIn.Rect = TransferPressedRect;
        }

        if (m_TransferAllInLeft.IsNotNULL())
        {
            m_TransferAllInLeft.Rect = ValueRectLeft;
        }

        if (m_TransferAllInRight.IsNotNULL())
        {
            m_TransferAllInRight.Rect = ValueRectRight;
        }

        if (TransferAllInLabel.IsNotNULL())
        {
            TransferAllInLabel.Rect = TransferPressed.RectInLCS;
        }

        if (m_TransferUnpressed.IsNotNULL())
        {
            m_TransferUnpressed.Rect = TransferUnpressed.RectInLCS;
        }

        if (TransferUnpressedLabel.IsNotNULL())
        {
            TransferUnpressedLabel.Rect = TransferUnpressed.RectInLCS;
        }

        if (SliderFull.IsNotNULL())
        {
            SliderFull.Rect = SliderFullRect;
        }
    }

    /// <summary>
    /// Rejects Max &lt; Min by logging an error and leaving the control unchanged. The state is
    /// reset to Initial before Min, Max and Val change, so that reset's ShowValue still sees the
    /// previous range. The default value is stored without clamping; the final UpdateVal refreshes
    /// the labels and fill.
    /// </summary>
    public void Show(double _Min, double _Max, double _DefaultVal, bool _MaxIsAllMoney = true)
    {
        if (_Max < _Min)
        {
            Print.LogError("Incorrect min/max values! Min: " + _Min + " Max: " + _Max);
            return;
        }

        this.CurrentState = State.Initial;
        Min = _Min;
        Max = _Max;
        MaxIsAllMoney = _MaxIsAllMoney;
        Val = _DefaultVal;
        Slider.SetValueForced(this.ValToPercent(_DefaultVal));
        m_Min.Text = "$" + Utility.CashToCompactString(Min);
        m_Max.Text = "$" + Utility.CashToCompactString(Max);
        SliderFullClip.Rect = SliderFullClipRect;
        // A range under 0.1 disables the slider. With a zero range, ValToPercent returns 1, so
        // PercentValue is 0 and the all-in balloon appears when MaxIsAllMoney is set.
        if ((Max - Min) < 0.1)
        {
            this.Slider.SetState(false);
        }
        else
        {
            this.Slider.SetState(true);
        }

        gameObject.SetActive(true);
        this.UpdateVal(true, false);
    }

    /// <summary>
    /// Converts a value to the slider's point using the same square-root mapping that the slider
    /// value uses.
    /// </summary>
    public Vector2 CenterForValue(double _Value)
    {
        return Slider.CenterForValue(this.ValToPercent(_Value));
    }

    /// <summary>
    /// Clamps to [Min, Max] after storing the value. Any value change cancels the auto-confirm
    /// countdown, so dragging again after a release stops the timer until the next release.
    /// </summary>
    public virtual void UpdateVal(double newVal, bool _UpdateSlider = true)
    {
        Val = newVal;
        if (m_DeadlineTime.HasValue)
        {
            m_DeadlineTime = null;
        }

        if (Val > Max)
        {
            Val = Max;
        }
        if (Val < Min)
        {
            Val = Min;
        }

        this.UpdateVal(_UpdateSlider);
    }

    /// <summary>
    /// Restores the confirm-button text and the color that the countdown may have flashed, then
    /// fires _Hide. Both confirm paths call this before calling the confirm callback.
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
        if (m_ConfirmButton.IsNotNULL())
        {
            m_ConfirmButton.Text = ConfirmButtonUpperCase ? Language.Get(InitialRaiseButtonLanguageKey).ToUpperInvariant() : Language.Get(InitialRaiseButtonLanguageKey);
            m_ConfirmButton.TextColor = Color.white;
        }

        if (m_Hide != null)
            m_Hide();
    }

    public override UIEventType SupportEvents
    {
        get { return base.SupportEvents | UIEventType.TouchUp | UIEventType.TouchDown; }
    }

    /// <summary>
    /// m_TransferHidden is recomputed on every move, so moving back into the area restores the
    /// slider. A touch-up while hidden closes the control; a touch-up in Fast confirms.
    /// </summary>
    public override void OnProcessEvent(UIEvent _Event)
    {
        switch (_Event.Type)
        {
            case UIEventType.TouchMove:
                m_TransferHidden = !this.IsPositionAcceptable(_Event.Position);
                this.UpdateTransferVisibility();
                break;
            case UIEventType.TouchUp:
                if (m_TransferHidden)
                {
                    if (this.IsNotNULL())
                    {
                        this.Hide();
                    }
                }
                else if (m_State == State.Fast)
                {
                    this.Confirm();
                }
                break;
        }

        // The base handling is skipped only for a TouchDown in Normal that lands outside the
        // allowed area or on the external confirm button. Afterwards, in Normal, a TouchDown takes
        // hot control, and a TouchUp that still finds hot control on this node hides the control
        // without confirming. Confirm clears hot control to prevent that.
        if (CurrentState != State.Normal || _Event.Type != UIEventType.TouchDown || IsPositionAcceptable(_Event.Position) && !(m_ConfirmButton.IsNotNULL() && m_ConfirmButton.RectInWCS.Contains(_Event.Position)))
        {
            base.OnProcessEvent(_Event);

            if (CurrentState == State.Normal)
            {
                switch (_Event.Type)
                {
                    case UIEventType.TouchDown:
                        UIRender.HotControl = UniqueID;
                        UseEvent(_Event);
                        break;
                    case UIEventType.TouchUp:
                        if (UIRender.HotControl == UniqueID)
                        {
                            Hide();
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Runs each frame while active, but acts only in Normal with a countdown set. passedtime is
    /// actually the time remaining.
    /// </summary>
    private void Update()
    {
        if (m_DeadlineTime.HasValue && CurrentState == State.Normal)
        {
            //Calculate passed time
            float passedtime = m_DeadlineTime.Value - Time.time;
            float LastSecsAnimation = 2;  //Seconds, after reaching this time, animation starts

            if (passedtime <= 0)
            {
                //Time passed, confirm action
                Confirm();
            }
            else if (passedtime < LastSecsAnimation)    //If time is reaching
            {
                // Alpha is 1 + cos(20·e²), where e is the number of seconds into the last two. It
                // starts at 2 and oscillates faster as e grows; at e = 1 the angle is already 20
                // radians.
                float argument = 1 + Mathf.Cos(20 * Mathf.Pow((LastSecsAnimation - passedtime), 2.0f));
                var alpha = new Color(1, 1, 1, argument);
                if (m_ConfirmButton.IsNotNULL())
                {
                    m_ConfirmButton.TextColor = alpha;
                }
            }
            else
            {
                if (m_ConfirmButton.IsNotNULL())
                {
                    m_ConfirmButton.TextColor = Color.white;
                }
            }
        }
    }

    /// <summary>
    /// Applies m_TransferHidden and m_BalloonType to the slider, the fill and two of the balloons.
    /// TransferUnpressed is switched only in ShowValue.
    /// </summary>
    private void UpdateTransferVisibility()
    {
        if (Slider.IsNULL())
        {
            Print.LogError("Slider is null!");
        }
        else
        {
            Slider.Control.gameObject.SetActive(!m_TransferHidden);
        }

        if (SliderFull.IsNotNULL())
        {
            SliderFull.gameObject.SetActive(!m_TransferHidden);
            SliderFull.Rect = SliderFullRect;
        }

        if (SliderFullClip.IsNotNULL())
        {
            SliderFullClip.gameObject.SetActive(!m_TransferHidden);
            SliderFullClip.Rect = SliderFullClipRect;
        }

        if (TransferPressed.IsNotNULL())
        {
            TransferPressed.gameObject.SetActive(m_BalloonType == BalloonType.Pressed && !m_TransferHidden);
        }

        if (TransferAllIn.IsNotNULL())
        {
            TransferAllIn.gameObject.SetActive(m_BalloonType == BalloonType.AllIn && !m_TransferHidden);
        }
    }

    /// <summary>
    /// The allowed area has two parts. The first is the control's column, extended by one height
    /// above and below (three heights in total). The second is a band twice the control's width at
    /// its height; it extends to the right when the gap to the left screen edge is larger than the
    /// gap to the right edge, and otherwise starts one width to the left.
    /// </summary>
    private bool IsPositionAcceptable(Vector2 _Position)
    {
        var _TransferRect = new Rect(RectInWCS.x, RectInWCS.y - RectInWCS.height, RectInWCS.width, RectInWCS.height * 3f);

        var _SliderRect = new Rect(
            RectInWCS.x > UICamera.width - RectInWCS.xMax ? RectInWCS.x : RectInWCS.x - RectInWCS.width,
            RectInWCS.y,
            RectInWCS.width * 2f,
            RectInWCS.height);

        return _TransferRect.Contains(_Position) || _SliderRect.Contains(_Position);
    }

    /// <summary>
    /// Squared curve: small steps near Min and coarse steps near Max. For Min 10, Max 1000 and
    /// percent 0.5: 0.25 gives 7.5 + 250 = 257.5.
    /// </summary>
    private double PercentToVal(double _Percent)
    {
        _Percent = Math.Pow(_Percent, 2);
        return Min * (1.0 - _Percent) + Max * _Percent;
    }

    /// <summary>
    /// Inverse of PercentToVal: 257.5 gives the fraction 0.25, whose square root is 0.5. A zero
    /// range is treated as fraction 1, that is, Max.
    /// </summary>
    private double ValToPercent(double _Val)
    {
        double _Range = Max - Min;
        double _Percent = Mathf.Approximately(0f, (float)_Range) ? 1.0 : (_Val - Min) / _Range;
        return Math.Pow(_Percent, 0.5);
    }

    private void Confirm()
    {
        // Disable hot control to disable onTouchUp event in the method UIRaiseBet.OnProcessEvent
        UIRender.HotControl = 0;

        // Called from the countdown in Update and from a touch-up in Fast; it hides the control
        // before sending RoundedAmount.
        if (this.IsNotNULL())
        {
            Hide();
        }

        if (m_Confirm != null)
        {
            m_Confirm(RoundedAmount);
        }
    }

    private void ShowValue(BalloonType _balloontype)
    {
        // While the value sits at Max and MaxIsAllMoney is set, requests for the Pressed or
        // Unpressed balloon are ignored, so the all-in balloon stays.
        if (PercentValue == 0 && _balloontype != BalloonType.AllIn && MaxIsAllMoney)
        {
            return;
        }

        m_BalloonType = _balloontype;
        // Exactly one of the three balloon nodes is left active.
        TransferUnpressed.gameObject.SetActive(_balloontype == BalloonType.Unpressed);
        TransferPressed.gameObject.SetActive(_balloontype == BalloonType.Pressed);
        TransferAllIn.gameObject.SetActive(_balloontype == BalloonType.AllIn);

        switch (_balloontype)
        {
            case BalloonType.Unpressed:
                TransferUnpressed.Rect = TransferUnpressedRect;
                // StopCoroutine by name matches the name-based StartCoroutine below.
                TransferUnpressedLabel.Text = TransferPressedLabel.Text;
                base.StopCoroutine("ProduceGlow");
                break;
            case BalloonType.Pressed:
                base.StopCoroutine("ProduceGlow");
                break;
            case BalloonType.AllIn:
                // Every entry into AllIn discards the previous star container, creates a new one
                // and restarts the glow.
                if (m_AllinStars.IsNotNULL())
                {
                    m_AllinStars.Remove();
                }

                m_AllinStars = UINode.Create(TransferAllIn, "AllIn_stars", TransferAllIn.RectInLCS, false);
                base.StartCoroutine("ProduceGlow");
                break;
        }

        this.UpdateTransferVisibility();
    }

    private void ShowPressValue()
    {
        this.ShowValue(BalloonType.Pressed);
    }

    private void ShowUnpressValue()
    {
        this.ShowValue(BalloonType.Unpressed);
    }

    /// <summary>
    /// Refreshes the labels, the fill and, optionally, the slider from Val. In the all-in branch,
    /// MaxBet plays only on the first switch to AllIn outside Initial.
    /// </summary>
    protected void UpdateVal(bool _UpdateSlider = true, bool _MuteSound = false)
    {
        if (this.IsNULL())
        {
            Print.LogError("this is null!");
            return;
        }

        if (PercentValue == 0 && MaxIsAllMoney)
        {
            TransferAllInLabel.Text = this.ShowMaxTransfer ? Language.Get("GENERAL_MAX") : Language.Get("POKER_PLAYER_ALL_IN");
            TransferAllIn.Rect = TransferPressedRect;
            if (CurrentState != State.Initial && m_BalloonType != BalloonType.AllIn)
            {
                SoundManager.instance.PlaySfx2D("MaxBet");
            }
            ShowValue(BalloonType.AllIn);
        }
        else
        {
            var _RaiseText = Language.Format(RaiseValueKey, Utility.ToDisplayCurrencyString(RoundedAmount, true));

            // The tick plays only when the sound is not muted, the text actually changed and at
            // least 0.05 s have passed since the last tick.
            if (!_MuteSound && TransferPressedLabel.Text != _RaiseText && Time.time > m_LastClickSound + CLICK_SOUND_DELAY)
            {
                SoundManager.instance.PlaySfx2D("RaiseControlTick");
                m_LastClickSound = Time.time;
            }

            TransferPressedLabel.Text = _RaiseText;
            TransferPressed.Rect = TransferPressedRect;

            TransferUnpressedLabel.Text = _RaiseText;
            TransferUnpressed.Rect = TransferUnpressedRect;

            if (m_ConfirmButton.IsNotNULL())
            {
                m_ConfirmButton.TextColor = Color.white;
            }
        }

        SliderFullClip.Rect = SliderFullClipRect;
        SliderFull.Rect = SliderFullRect;
        // Drag callbacks pass false, because the slider already sits where the finger is.
        if (_UpdateSlider)
        {
            Slider.Value = this.ValToPercent(Val);
        }
    }

    /// <summary>
    /// Adds a star every 0.05 s for 1 s inside the all-in balloon, inset by RectOffset(6, 10, 4,
    /// 25). The stars are parented to m_AllinStars, which the next AllIn display removes and
    /// recreates.
    /// </summary>
    private IEnumerator ProduceGlow()
    {
        var _StartTime = Time.time;
        while (Time.time < _StartTime + ALLIN_GLOWING_FRAME_DURATION)
        {
            var _OppStarRect = new RectOffset(6, 10, 4, 25).Remove(TransferAllIn.RectInLCS);
            var _OppWinningStar = UIWinStar.Create(m_AllinStars, "star", _OppStarRect, UIRender.GetStyle("game_opponent_start").SpriteSize, 0.025f, _ShowTime: 0.5f);
            _OppWinningStar.StartAnimation(0f);

            yield return new WaitForSeconds(ALLIN_GLOWING_FRAME_STAR_APPEARING_DELAY);
        }
    }
}
