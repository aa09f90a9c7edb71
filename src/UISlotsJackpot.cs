/*
 * Drives a jackpot panel that slides between a collapsed rect and an expanded rect. One clamped
 * Phase value (0 collapsed, 1 expanded) is the shared state: every change runs ProcessPhase, which
 * lays out the background, payouts, ranks, frame and thumb by interpolating between the two rects.
 * The thumb button is the input path: a vertical drag sets Phase directly, and a release or tap
 * ends in Toggle, which eases Phase to 0 or 1 in a coroutine and reports the new state through the
 * callback. SetJackpot pushes data into the info labels, ranks and payouts, and SetEnabled fades
 * the whole panel in or out.
 */
using System;
using System.Collections;
using UnityEngine;

public class UISlotsJackpot : UINode
{
    /// <summary>
    /// Info block height; CreateInfo stacks title 30 + amount 44 + players 30 + separator 2 +
    /// places 30 = 136.
    /// </summary>
    private const float INFO_HEIGHT = 136.0f;
    /// <summary>
    /// Height of the payouts strip, also used as the height of the jackpot amount label.
    /// </summary>
    private const float PAYOUTS_HEIGHT = 44.0f;
    private const float RANK_HEIGHT = 64.0f;

    /// <summary>
    /// 0 means laid out at m_MinRect and 1 at m_MaxRect; write it through Phase so the layout
    /// follows.
    /// </summary>
    private float m_Phase = 0.0f;
    /// <summary>
    /// Target expanded state; Toggle and ToggleRoutine read it while Phase may still be between 0
    /// and 1.
    /// </summary>
    private bool m_Toggle = false;

    private Rect m_MinRect = Rect.zero;
    private Rect m_MaxRect = Rect.zero;

    private UIAttributeColor m_JackpotColor = null;

    private UIButton m_Thumb = null;
    private UINode m_Background = null;
    private UINode m_Frame = null;
    private UISlotsAmount m_JackpotLabel = null;
    private UIText m_PlayersCountLabel = null;
    private UIText m_PlacesCountLabel = null;

    private UISlotsStarRanks m_Ranks = null;
    private UISlotsPrizeRanks m_Payouts = null;

    /// <summary>
    /// Drag state for the thumb: m_Move turns on after 5 units of accumulated vertical motion,
    /// m_MoveDelta keeps the last delta for the release decision, and m_MoveOffset is the
    /// finger-to-thumb distance captured when the drag starts.
    /// </summary>
    private bool m_Move = false;
    private Vector2 m_MoveDelta = Vector2.zero;
    private float m_MoveOffset = 0.0f;
    private float m_MoveThreshold = 0.0f;

    private IEnumerator m_FadeRoutine = null;
    private IEnumerator m_ToggleRoutine = null;

    /// <summary>
    /// Called with (panel expanded, payouts expanded); Toggle sends (m_Toggle, false) and
    /// OnPayoutsToggled sends (!toggled, toggled).
    /// </summary>
    private Action<bool, bool> m_StateChaged = null;

    public static UISlotsJackpot Create(UINode _Group, string _ID, Rect _MinRect, Rect _MaxRect, Action<bool, bool> _OnStateChaged)
    {
        UISlotsJackpot tInfoSlotsBtn = UITools.CreateObject<UISlotsJackpot>(_Group, _ID);
        tInfoSlotsBtn.Create(_Group.RectInLCS, _MinRect, _MaxRect, _OnStateChaged);
        return tInfoSlotsBtn;
    }

    public Rect VisibleRect
    {
        get
        {
            return m_Frame.Rect;
        }
    }

    private float Phase
    {
        get
        {
            return  m_Phase;
        }
        set
        {
            // Clamping plus the equality check mean repeated or out-of-range writes, such as a
            // drag past either end, do not re-run the layout.
            float tValue = Mathf.Clamp01(value);
            if (Mathf.Approximately(tValue, m_Phase))
            {
                return;
            }

            m_Phase = tValue;
            ProcessPhase();
        }
    }


    public UISlotsStarRank StarRank
    {
        get
        {
            return m_Ranks.IsNotNULL() ? m_Ranks.PinnedRank : null;
        }
    }

    public UISlotsPrizeRanks Payouts
    {
        get
        {
            return m_Payouts;
        }
    }

    private UIStyle FrameStyle
    {
        get
        {
            return UIRender.GetStyle("slots_jackpot_frame");
        }
    }


    /// <summary>
    /// The object is activated first so the fade coroutine can run; activeInHierarchy can still be
    /// false when a parent is inactive, and then alpha and active state are applied at once
    /// instead.
    /// </summary>
    public void SetEnabled(bool _Value)
    {
        gameObject.SetActive(true);

        // Stops a running fade so two fades never write the alpha at the same time.
        if (m_FadeRoutine != null)
        {
            StopCoroutine(m_FadeRoutine);
        }

        float tTarget = _Value ? 1.0f : 0.0f;
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(m_FadeRoutine = FadeRoutine(tTarget, 0.3f));
        }
        else
        {
            if (m_JackpotColor != null)
            {
                m_JackpotColor.Alpha = tTarget;
                gameObject.SetActive(_Value);
            }
        }
    }

    /// <summary>
    /// Null flips the current state and a value forces it. The callback fires only on the animated
    /// path, not on the instant path below.
    /// </summary>
    public void Toggle(bool? _Toggle = null)
    {
        if (m_ToggleRoutine != null)
        {
            StopCoroutine(m_ToggleRoutine);
        }

        m_Toggle = _Toggle != null ? (bool)_Toggle : !m_Toggle;
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(m_ToggleRoutine = ToggleRoutine(0.25f));

            if (m_StateChaged != null)
            {
                m_StateChaged(m_Toggle, false);
            }
        }
        else
        {
            // Coroutines cannot run on an inactive object, so the layout jumps straight to the end
            // state.
            Phase = m_Toggle ? 1.0f : 0.0f;

            if (m_Payouts.IsNotNULL())
            {
                m_Payouts.gameObject.SetActive(m_Toggle);
            }
            if (m_Ranks.IsNotNULL())
            {
                m_Ranks.SetRanksActive(m_Toggle);
            }
        }

        // The thumb's hit area switches to the new state at once, before the animation finishes.
        UpdateThumbTouchOffset();
    }

    public void SetJackpot(SlotsJackpotInfo _JackpotInfo)
    {
        if (_JackpotInfo == null)
        {
            return;
        }

        // A null info object is ignored above; otherwise labels, ranks and payouts are all
        // refreshed from the same object.
        SetInfo(_JackpotInfo);

        if (m_Ranks.IsNotNULL())
        {
            m_Ranks.SetRanks(_JackpotInfo.PlayersCount, _JackpotInfo.StarRankInfos);
        }
        if (m_Payouts.IsNotNULL())
        {
            m_Payouts.SetPayouts(_JackpotInfo.PrizeRankInfos);
        }
    }


    private void Create(Rect _Rect, Rect _MinRect, Rect _MaxRect, Action<bool, bool> _OnStateChaged)
    {
        base.Create(_Rect);

        EnableAttribute(m_JackpotColor = new UIAttributeColor(this));


        m_StateChaged = _OnStateChaged;

        m_MinRect = _MinRect;
        m_MaxRect = _MaxRect;
        // The frame adds bottom padding below the content, so the expanded content height loses
        // that padding to keep the padded frame inside the given max rect.
        m_MaxRect.height -= FrameStyle.Padding.bottom;

        // All six children must exist before ProcessPhase runs, since the Animate methods use them
        // without null checks.
        CreateBackground();
        CreateRanks();
        CreatePayouts();
        CreateInfo();
        CreateFrame();
        CreateThumb();

        // Called directly because m_Phase already equals 0, so assigning Phase = 0 would be
        // skipped by the setter.
        ProcessPhase();
    }

    private void TouchDown(UIEvent _Event)
    {
        // A new touch halts toggle and fade coroutines so the drag starts from the current phase.
        StopAllCoroutines();

        m_Move = false;
        m_MoveDelta = Vector2.zero;
        m_MoveOffset = 0.0f;
        m_MoveThreshold = 0.0f;
    }

    private void TouchMove(UIEvent _Event)
    {
        Vector2 tLocalPosition = _Event.GetLocalPosition(transform);
        m_MoveDelta = _Event.Delta;

        // Small jitter is ignored: absolute vertical deltas add up until 5, so deltas of 2, -2 and
        // 1 start the drag.
        if (!m_Move)
        {
            if (m_MoveThreshold < 5.0f)
            {
                m_MoveThreshold += Mathf.Abs(m_MoveDelta.y);
                if (m_MoveThreshold >= 5.0f)
                {
                    m_Move = true;
                    // Remembering where on the thumb the finger grabbed keeps the thumb from
                    // jumping to the finger.
                    m_MoveOffset = tLocalPosition.y - m_Thumb.Offset.y;
                    m_MoveThreshold = 0.0f;

                    // Payouts and ranks are shown so they are visible while the panel is dragged
                    // open.
                    if (m_Payouts.IsNotNULL())
                    {
                        m_Payouts.gameObject.SetActive(true);
                    }
                    if (m_Ranks.IsNotNULL())
                    {
                        m_Ranks.SetRanksActive(true);
                    }
                }
            }
        }

        if (m_Move)
        {
            // Maps the thumb position to a phase. For example, with collapsed yMax 200, expanded
            // yMax 600 and offset 10, a finger at 410 gives (410 - 210) / (610 - 210) = 0.5; the
            // setter clamps values outside the range.
            float tMinY = m_MinRect.yMax + m_MoveOffset;
            float tMaxY = m_MaxRect.yMax + m_MoveOffset;
            Phase = (tLocalPosition.y - tMinY) / (tMaxY - tMinY);
        }
    }

    private void TouchCancel(UIEvent _Event)
    {
        if (m_Move)
        {
            m_Move = false;
            // After a drag, a flick (last delta over 20) decides by direction, so +30 expands and
            // -25 collapses; a slower release snaps to the nearer end, so phase 0.6 expands.
            Toggle(Mathf.Abs(m_MoveDelta.y) > 20.0f ? m_MoveDelta.y > 0.0f : Phase > 0.5f);
        }
        else
        {
            // A touch that never passed the drag threshold counts as a tap and flips the state.
            Toggle();
        }
    }

    private void CreateBackground()
    {
        m_Background = UIImage.Create(this, "background", m_MinRect, UIRender.GetStyle("slots_jackpot_background"), false);
    }

    private void CreateFrame()
    {
        m_Frame = UIFrame.Create(this, "frame", FrameStyle.AddPaddingToRect(m_MinRect), FrameStyle);
    }

    private void CreateThumb()
    {
        // The thumb spans the panel width and the frame's bottom padding, right under the
        // collapsed content; AnimateThumb then moves it with the phase.
        m_Thumb = UIButton.Create(this, "thumb", new Rect(m_MinRect.x, m_MinRect.yMax, m_MinRect.width, FrameStyle.Padding.bottom), string.Empty, UIStyle.none, null);
        UpdateThumbTouchOffset();

        m_Thumb.TouchDown += TouchDown;
        m_Thumb.TouchMove += TouchMove;
        m_Thumb.TouchCancel += TouchCancel;
    }

    private void CreateInfo()
    {
        UINode tInfo = UINode.Create(this, "info", new Rect(m_MinRect.x, m_MinRect.y, m_MinRect.width, INFO_HEIGHT));
        UIImage.Create(tInfo, "background", tInfo.RectInLCS, UIRender.GetStyle("slots_jackpot_info_background"));


        UINode tContent = UINode.Create(tInfo, "content", tInfo.RectInLCS);
        tContent.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        float tWidth = tContent.RectInLCS.width;

        UIText.Create(tContent, "title", new Rect(0.0f, 0.0f, tWidth, 30.0f), Language.Get("SLOTS_JACKPOT"), UIRender.GetStyle("slots_jackpot_title"));
        m_JackpotLabel = UISlotsAmount.Create(tContent, "jackpot", new Rect(0.0f, 30.0f, tWidth, PAYOUTS_HEIGHT), UIRender.GetStyle("slots_jackpot_amount"), true);

        m_PlayersCountLabel = UIText.Create(tContent, "players", new Rect(0.0f, 74.0f, tWidth, 30.0f), string.Empty, UIRender.GetStyle("slots_jackpot_stats"));
        UIImage.Create(tContent, "separator", new Rect(20.0f, 104.0f, tWidth - 40.0f, 2.0f), UIRender.GetStyle("slots_jackpot_separator"));
        m_PlacesCountLabel = UIText.Create(tContent, "places", new Rect(0.0f, 106.0f, tWidth, 30.0f), string.Empty, UIRender.GetStyle("slots_jackpot_stats"));
    }

    private void CreatePayouts()
    {
        // Collapsed, the strip overlaps the last 44 units of the info block; expanded, it keeps
        // that top and fills the rest of the max rect below the info block.
        m_Payouts = UISlotsPrizeRanks.Create(this, "payouts", new RectOffset(5, 5, 5, 5), new Rect(m_MinRect.x, m_MinRect.y + INFO_HEIGHT - PAYOUTS_HEIGHT, m_MinRect.width, PAYOUTS_HEIGHT), new Rect(m_MaxRect.x, m_MaxRect.y + INFO_HEIGHT - PAYOUTS_HEIGHT, m_MaxRect.width, m_MaxRect.height - INFO_HEIGHT), null, OnPayoutsToggled);
        m_Payouts.EnableAttribute(UIAttributeMoving.ID, true);
        // Hidden while collapsed; Toggle, ToggleRoutine and a drag turn it on.
        m_Payouts.gameObject.SetActive(false);
    }

    private void OnPayoutsToggled(bool _Toggled)
    {
        // Ignored when this panel is destroyed, collapsed, inactive or has no listener, so payouts
        // changes are reported only while the panel is open.
        if (this.IsNULL() || !m_Toggle || !this.gameObject.activeInHierarchy || m_StateChaged == null)
        {
            return;
        }

        m_StateChaged(!_Toggled, _Toggled);
    }

    private void CreateRanks()
    {
        // Ranks start directly under the info block with one rank row of height; AnimateRanks
        // stretches them with the phase.
        m_Ranks = UISlotsStarRanks.Create(this, "ranks", new Rect(m_MinRect.x, m_MinRect.y + INFO_HEIGHT, m_MinRect.width, RANK_HEIGHT), 0, null);
        m_Ranks.EnableAttribute(UIAttributeMoving.ID, true);
        m_Ranks.SetRanksActive(false);
    }

    private void SetInfo(SlotsJackpotInfo _JackpotInfo)
    {
        if (_JackpotInfo == null)
        {
            return;
        }

        if (m_JackpotLabel.IsNotNULL())
        {
            m_JackpotLabel.SetAmount(_JackpotInfo.Amount, true, 0.4f);
        }
        if (m_PlayersCountLabel.IsNotNULL())
        {
            m_PlayersCountLabel.Text = Language.Format("SLOTS_JACKPOT_PLAYERS", _JackpotInfo.PlayersCount);
        }
        if (m_PlacesCountLabel.IsNotNULL())
        {
            m_PlacesCountLabel.Text = Language.Format("SLOTS_JACKPOT_PLACES", _JackpotInfo.PlacesCount);
        }
    }

    private void ProcessPhase()
    {
        AnimateBackground();
        AnimatePayouts();
        AnimateRanks();
        AnimateFrame();
        AnimateThumb();
    }

    private void AnimateBackground()
    {
        // The background moves all four edges between the two rects.
        m_Background.Rect = Utility.Lerp(m_MinRect, m_MaxRect, m_Phase);
    }

    private void AnimateFrame()
    {
        // Only the height changes; the frame stays anchored at the collapsed rect's top-left, with
        // the style padding added around it.
        float tMinHeight = m_MinRect.height;
        float tMaxHeight = m_MaxRect.height; 
        Rect tRect = new Rect(m_MinRect.x, m_MinRect.y, m_MinRect.width, Mathf.Lerp(tMinHeight, tMaxHeight, Phase));

        m_Frame.Rect = FrameStyle.AddPaddingToRect(tRect);
    }

    private void AnimatePayouts()
    {
        // The strip travels from overlapping the info block's bottom to just below it; with both
        // rects at y 0, that is from 92 to 136.
        float tMinY = m_MinRect.y + INFO_HEIGHT - PAYOUTS_HEIGHT;
        float tMaxY = m_MaxRect.y + INFO_HEIGHT;
        Vector2 tOffset = m_Payouts.Offset;
        tOffset.y = Mathf.Lerp(tMinY, tMaxY, Phase);
        m_Payouts.Offset = tOffset;

        // While dragging, the payouts' own phase may not exceed the panel's, so an open payouts
        // list closes as the panel is dragged shut.
        if (m_Move)
        {
            m_Payouts.Phase = Mathf.Min(m_Payouts.Phase, Phase);
        }
    }

    private void AnimateRanks()
    {
        Rect tRect = m_Ranks.Rect;
        // Expanded ranks sit below the payouts strip, hence the extra 44 in the target y and the
        // 44 taken from the target height.
        tRect.y = Mathf.Lerp(m_MinRect.y + INFO_HEIGHT, m_MaxRect.y + INFO_HEIGHT + PAYOUTS_HEIGHT, Phase);
        tRect.height = Mathf.Lerp(m_MinRect.height - INFO_HEIGHT, m_MaxRect.height - INFO_HEIGHT - PAYOUTS_HEIGHT, Phase);
        m_Ranks.Rect = tRect;
    }

    private void AnimateThumb()
    {
        float tMinY = m_MinRect.yMax;
        float tMaxY = m_MaxRect.yMax;
        Vector2 tOffset = m_Thumb.Offset;
        tOffset.y = Mathf.Lerp(tMinY, tMaxY, Phase);
        m_Thumb.Offset = tOffset;
    }

    private void UpdateThumbTouchOffset()
    {
        // Collapsed, the thumb's touch area is offset by minus the collapsed panel height on one
        // edge; expanded, all offsets are zero.
        m_Thumb.TouchOffset = m_Toggle ? new RectOffs(0.0f, 0.0f, 0.0f, 0.0f) : new RectOffs(0.0f, 0.0f, -m_MinRect.height, 0.0f);
    }

    private IEnumerator FadeRoutine(float _Target, float _Duration)
    {
        if (m_JackpotColor != null)
        {
            float tSource = m_JackpotColor.Alpha;
            float tTarget = Mathf.Clamp01(_Target);

            for (float tTime = 0.0f; tTime < _Duration;)
            {
                yield return null;

                tTime += Time.deltaTime;
                // Mathf.Lerp clamps its fraction, so the frame where time passes the duration
                // lands exactly on the target.
                m_JackpotColor.Alpha = Mathf.Lerp(tSource, tTarget, tTime / _Duration);
            }
        }

        // A fade to zero ends by deactivating the panel; SetEnabled(true) reactivates it before
        // fading back in.
        if (Mathf.Approximately(0.0f, _Target))
        {
            gameObject.SetActive(false);
        }
    }
    

    private IEnumerator ToggleRoutine(float _Duration)
    {
        // Both sections are shown for the animation and, at the end, stay active only if the panel
        // ended expanded.
        if (m_Payouts.IsNotNULL())
        {
            m_Payouts.gameObject.SetActive(true);
        }
        if (m_Ranks.IsNotNULL())
        {
            m_Ranks.SetRanksActive(true);
        }

        float tSource = Phase;
        float tTarget = m_Toggle ? 1.0f : 0.0f;
        // Skips the animation when the phase is already at the target, as with a repeated
        // Toggle(true).
        if (!Mathf.Approximately(tSource, tTarget))
        {
            float tDuration = _Duration;
            for (float tTime = 0.0f; tTime < tDuration;)
            {
                yield return null;

                tTime += Time.deltaTime;
                // Eases from wherever the phase was, so a toggle after a partial drag continues
                // from that point.
                Phase = EaseFunction.EaseInOut.Get(tSource, tTarget, tTime / tDuration);
            }
        }

        // Sets the exact end value regardless of where the last eased step landed.
        Phase = tTarget;

        if (m_Payouts.IsNotNULL())
        {
            m_Payouts.gameObject.SetActive(m_Toggle);
        }
        if (m_Ranks.IsNotNULL())
        {
            m_Ranks.SetRanksActive(m_Toggle);
        }
    }
} // UISlotsJackpot
