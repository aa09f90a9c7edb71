/*
 * A popup base node that sets Visible from CanShow on each Update and, when that value changes,
 * animates itself in or out. It does this either by fading its alpha through a color attribute or
 * by sliding its Offset between a show position and a hide position. The current multiview slot
 * picks the animation: the element fades when the slot is ALL or differs from the slot the
 * subclass links to, and moves otherwise. Create must run first, because it stores both positions,
 * adds the color attribute and subscribes to slot changes; OnDestroy removes that subscription.
 * Fading and moving each keep at most one coroutine, and a running one is stopped before a new one
 * starts.
 */
using System.Collections;
using UnityEngine;

public abstract class UIPopupElement : UINode
{
    /// <summary>
    /// Curves receive the start value, the target and a normalized time, which the coroutines
    /// compute as t / duration.
    /// </summary>
    public delegate float FloatCurve(float _From, float _To, float _Time);
    public delegate Vector2 OffsetCurve(Vector2 _From, Vector2 _To, float _Time);
    protected enum HidingMode
    {
        FADE,
        MOVE,
        None
    }

    /// <summary>
    /// Starts false, so the element counts as hidden until CanShow first returns true.
    /// </summary>
    private bool m_Visible;
    private IEnumerator m_MovingCoroutine;
    private IEnumerator m_FadingCoroutine;
    private Vector2 m_ShowPosition;
    private Vector2 m_HidePosition;
    private UIAttributeColor m_AttributeColor;
    private const float MOVING_ANIMATION_DURATION = 0.7f;
    private const float FADING_ANIMATION_DURATION = 0.4f;
    /// <summary>
    /// The setter calls OnVisibleChanged only on a real change, so Update assigning the same value
    /// every frame never restarts an animation.
    /// </summary>
    protected bool Visible
    {
        get
        {
            return m_Visible;
        }
        set
        {
            if (m_Visible == value)
                return;
            m_Visible = value;
            OnVisibleChanged(m_Visible);
        }
    }
    /// <summary>
    /// Follows the current slot, not the linked one: a FADE slot gives 0.4 seconds and a MOVE slot
    /// gives 0.7.
    /// </summary>
    protected float AnimationDuration
    {
        get
        {
            return GetHidingMode(MultiviewManager.Instance.CurrentSlot) == HidingMode.FADE ? FADING_ANIMATION_DURATION : MOVING_ANIMATION_DURATION;
        }
    }
    protected UIPopupElement()
    {
    }
    protected void Create(UISize _Size, Vector2 _ShowPosition, Vector2 _HidePosition)
    {
        m_ShowPosition = _ShowPosition;
        m_HidePosition = _HidePosition;
        MultiviewSlot currentSlot = MultiviewManager.Instance.CurrentSlot;
        // In FADE mode the node is placed at the show position and hidden by alpha. In MOVE mode
        // it starts at the hide position so it can slide in.
        Create(GetHidingMode(currentSlot) == HidingMode.FADE ? new Rect(m_ShowPosition.x, m_ShowPosition.y, _Size.width, _Size.height):
                                                             new Rect(m_HidePosition.x, m_HidePosition.y, _Size.width, _Size.height));
        // The color attribute must exist before the call below, because the fade branch of
        // OnMultiviewSlotChanged writes its Alpha.
        EnableAttribute(m_AttributeColor = new UIAttributeColor(this));
        MultiviewManager.Instance.OnMultiviewChanged += OnMultiviewSlotChanged;
        // Applies the starting slot right away. Visible is still false here, so the element either
        // slides to its hide position or snaps to alpha 0 at its show position.
        OnMultiviewSlotChanged(currentSlot);
    }
    protected abstract bool CanShow();
    protected abstract MultiviewSlot GetLinkedMultiviewSlot();
    protected virtual void OnVisibleChanged(bool _Value)
    {
        var linkedSlot = MultiviewManager.Instance.CurrentSlot;
        HidingMode hidingMode = GetHidingMode(linkedSlot);
        if (_Value)
        {
            if (hidingMode == HidingMode.MOVE)
            {
                // Alpha is forced to 1 before sliding, so an element that was faded out under a
                // FADE slot is seen while it moves in.
                InstantFadeShow();
                MoveToShowPosition();
            }
            else
                FadeShow();
        }
        else
        {
            if (hidingMode == HidingMode.MOVE)
                MoveToHidePosition();
            else
                FadeHide();
        }
    }
    protected virtual void FadeShow()
    {
        StartFading(1, Utility.EaseOutCircFunc);
    }
    protected virtual void FadeHide()
    {
        StartFading(0, Utility.EaseOutCircFunc);
    }
    protected void InstantFadeShow()
    {
        StopFading();
        m_AttributeColor.Alpha = 1;
    }
    protected void InstantFadeHide()
    {
        StopFading();
        m_AttributeColor.Alpha = 0;
    }
    /// <summary>
    /// Stops any running fade first, so only one coroutine writes Alpha.
    /// </summary>
    private void StartFading(float _Target, FloatCurve _Curve)
    {
        StopFading();
        StartCoroutine(m_FadingCoroutine = FadingCoroutine(_Target, FADING_ANIMATION_DURATION, _Curve));
    }
    private void StopFading()
    {
        if (m_FadingCoroutine == null)
            return;

        StopCoroutine(m_FadingCoroutine);
        m_FadingCoroutine = null;
    }
    /// <summary>
    /// A null curve leaves alpha untouched. An alpha already near the target is snapped to it. For
    /// example, a fade from 0 to 1 over 0.4 seconds passes 0.5 to the curve once t reaches 0.2.
    /// </summary>
    private IEnumerator FadingCoroutine(float _Target, float _Duration, FloatCurve _Curve)
    {
        if (_Curve == null)
            yield break;

        if (Mathf.Approximately(m_AttributeColor.Alpha, _Target))
        {
            m_AttributeColor.Alpha = _Target;
            yield break;
        }

        float startAlpha = m_AttributeColor.Alpha;
        float t = 0;
        while (t < _Duration)
        {
            // Ends the fade if this node has been destroyed between frames.
            if (this.IsNULL())
                yield break;

            m_AttributeColor.Alpha = Mathf.Clamp01(_Curve(startAlpha, _Target, t / _Duration));
            yield return null;
            // Time advances after the yield, so the first frame evaluates the curve at 0. The last
            // frame in the loop stays below 1, which is why the exact target is written after it.
            t += Time.deltaTime;
        }
        m_AttributeColor.Alpha = _Target;
    }
    protected virtual void MoveToShowPosition()
    {
        StartMoving(m_ShowPosition, Utility.EaseOutCirc);
    }
    protected virtual void MoveToHidePosition()
    {
        StartMoving(m_HidePosition, Utility.EaseInOutQuad);
    }
    private void StartMoving(Vector2 _Position, OffsetCurve _Curve)
    {
        StopMoving();
        StartCoroutine(m_MovingCoroutine = MovingCoroutine(_Position, MOVING_ANIMATION_DURATION, _Curve));
    }
    private void StopMoving()
    {
        if (m_MovingCoroutine == null)
            return;

        StopCoroutine(m_MovingCoroutine);
        m_MovingCoroutine = null;
    }
    /// <summary>
    /// Follows the same pattern as FadingCoroutine but writes Offset without clamping, and finishes
    /// by setting the exact target.
    /// </summary>
    private IEnumerator MovingCoroutine(Vector2 _Target, float _Duration, OffsetCurve _Curve)
    {
        if (_Curve == null)
            yield break;

        if (Mathf.Approximately(Offset.x, _Target.x) && Mathf.Approximately(Offset.y, _Target.y))
        {
            Offset = _Target;
            yield break;
        }

        Vector2 startOffset = Offset;
        float t = 0;
        while (t < _Duration)
        {
            Vector2 offset = _Curve(startOffset, _Target, t / _Duration);
            Offset = offset;
            yield return null;
            t += Time.deltaTime;
        }
        Offset = _Target;
    }
    /// <summary>
    /// A visible element is left as it is. A hidden one is re-placed for the new mode: MOVE slides
    /// it to the hide position, while FADE makes it transparent at once and returns it to the show
    /// position, so a later FadeShow appears in place.
    /// </summary>
    private void OnMultiviewSlotChanged(MultiviewSlot _Slot)
    {
        if (Visible)
            return;

        HidingMode hidingMode = GetHidingMode(_Slot);
        if (hidingMode == HidingMode.MOVE)
            MoveToHidePosition();
        else
        {
            InstantFadeHide();
            MoveToShowPosition();
        }
    }
    protected virtual HidingMode GetHidingMode(MultiviewSlot _CurrentMultiviewSlot)
    {
        // For example, with a linked slot A, the element fades when the current slot is ALL or B,
        // and moves only when the current slot is A.
        if (_CurrentMultiviewSlot == MultiviewSlot.ALL || _CurrentMultiviewSlot != GetLinkedMultiviewSlot())
            return HidingMode.FADE;
        return HidingMode.MOVE;
    }
    protected virtual void Update()
    {
        // Polled every frame. Visible fires animations only when the result flips.
        Visible = CanShow();
    }
    protected override void OnDestroy()
    {
        // Unsubscribes before base teardown so the manager holds no handler for a destroyed node.
        MultiviewManager.Instance.OnMultiviewChanged -= OnMultiviewSlotChanged;
        base.OnDestroy();
    }
}
