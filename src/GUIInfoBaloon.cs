/*
 * Shows a text label that tracks a world point, projected each frame through a GUICamera, and
 * removes itself after fading. Create stores the text, camera, anchor and lifetime, builds the
 * label and may start a fade-in. Each Update repositions the label, optionally bounces it, and
 * calls Disappear once the lifetime runs out. Disappear waits for any running fade-in, then
 * enforces a minimum display time, fades the label out and removes the node. Subclasses supply the
 * style, the target point, the label content and the fade-in effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class GUIInfoBaloon : UINode
{
    public enum AnchorType
    {
        Left,
        Right,
        Center
    }

    protected abstract UIStyle TextStyle { get; }

    /// <summary>
    /// The bounce starts only once the fade-in is more than half done.
    /// </summary>
    private readonly float offsetJump = 0.5f;

    /// <summary>
    /// Length of one bounce in seconds; also the default fade-out time.
    /// </summary>
    private float m_JumpTime = 0.2f;
    private float m_StartTime = 0;
    private float m_StartFadeTime = 0;
    private UINode m_Label;
    /// <summary>
    /// Minimum seconds from creation before a fade-out may begin.
    /// </summary>
    protected virtual float MinShowValue { get { return 0f; } }

    protected virtual float FadeInTime { get { return 0.3f; } }
    protected virtual float FadeOutTime { get { return m_JumpTime; } }
    protected virtual bool MoveWhileFadingOut { get { return false; } }
    protected abstract bool JumpOnStart { get; }

    private GUICamera m_Camera;
    private bool m_Jump = false;
    private bool m_FadingOut = false;
    private Vector3 m_LastRealPos = Vector3.zero;

    private bool m_FadingIn = false;
    private string m_Text;
    private float m_LifeTime;
    private AnchorType m_AnchorType;
    private Coroutine m_UpdateTextCoroutine;

    /// <summary>
    /// Resetting the start time to -1 makes Jump begin a fresh bounce on its next qualifying frame.
    /// </summary>
    public void Blink()
    {
        m_Jump = true;
        m_StartBlinkTime = -1;
    }

    /// <summary>
    /// The m_FadingOut guard makes repeated calls harmless. While fading in, the fade-out is
    /// deferred until the fade-in ends.
    /// </summary>
    public void Disappear()
    {
        if (m_FadingOut) return;
        m_FadingOut = true;
        if (m_FadingIn) StartCoroutine(WaitForFadeOut());
        else StartCoroutine(FadeOut());
    }

    public void UpdateText(string _Value)
    {
        if (m_UpdateTextCoroutine != null)
        {
            StopCoroutine(m_UpdateTextCoroutine);
            m_UpdateTextCoroutine = null;
        }

        m_UpdateTextCoroutine = StartCoroutine(UpdateTextAnimation(_Value)); 
    }

    private void Update()
    {
        DoUpdate();
    }

    protected virtual void DoUpdate()
    {
        UpdateLabelPos();
        // A lifetime of zero or below never expires. Setting it to -1 stops this branch from
        // firing again.
        if (m_LifeTime > 0 && Time.time - m_StartTime > m_LifeTime)
        {
            m_LifeTime = -1;
            Disappear();
        }
    }

    private IEnumerator WaitForFadeOut()
    {
        while (m_FadingIn) yield return null;
        StartCoroutine(FadeOut());
        yield return null;
    }

    private IEnumerator FadeIn()
    {
        m_FadingIn = true;
        m_StartFadeTime = Time.time;
        m_Jump = JumpOnStart;
        // A zero fade time sets phase to 1, skipping the loop and jumping straight to the final
        // FadeInFunc call.
        float phase = (FadeInTime > 0) ? 0f : 1f;
        while (this.IsNotNULL() && m_Label.IsNotNULL() && phase < 1)
        {
            // Clamp01 wraps the elapsed fraction of FadeInTime, so phase reaches 1 when the fade
            // time has passed.
            phase = Mathf.Clamp01((Time.time - m_StartFadeTime) / FadeInTime);
            FadeInFunc(m_Label, m_AnchorType, phase);
            yield return null;
        }
        FadeInFunc(m_Label, m_AnchorType, 1f);
        m_FadingIn = false;
        yield return null;
    }

    private IEnumerator FadeOut()
    {
        float dshow = Time.time - m_StartTime;

        // Example: with MinShowValue 1 and Disappear called 0.3 s after creation, this waits 0.7
        // s.
        if (dshow < MinShowValue)
            yield return new WaitForSeconds(MinShowValue - dshow);

        if (Mathf.Approximately(FadeOutTime, 0))
        {
            if (this.IsNotNULL()) Remove();
            yield break;
        }

        m_StartFadeTime = Time.time;
        float phase = 0f;
        // The loop uses <= so the last frame runs with phase past 1, and the clamped ease then
        // gives alpha 0.
        while (this.IsNotNULL() && m_Label.IsNotNULL() && phase <= 1f)
        {
            phase = (Time.time - m_StartFadeTime) / FadeOutTime;
            m_Label.SetAlpha(Mathf.Clamp01(Utility.EaseInOutQuad(1f, 0f, phase)));
            yield return null;
        }

        if (this.IsNotNULL()) Remove();
        yield return null;
    }

    /// <summary>
    /// Scales up to 1.1 over 0.1 s, swaps in the new text by rebuilding the label, then scales the
    /// new label back from 1.1 over 0.4 s.
    /// </summary>
    private IEnumerator UpdateTextAnimation(string _Value)
    {
        yield return Coroutines.ScaleCustom(m_Label.transform, Vector2.one, 1.1f*Vector2.one, 0.1f, EaseFunction.EaseOutCubic);
        m_Text = _Value;
        CreateLabel();
        yield return Coroutines.ScaleCustom(m_Label.transform, 1.1f*Vector2.one, Vector2.one, 0.4f, EaseFunction.EaseOutQuad);
        m_UpdateTextCoroutine = null;
    }

    private void UpdateLabelPos()
    {
        Vector3 targetPos = GetTargetPos();

        // A NaN target means there is no longer a point to follow, so the balloon goes away.
        if (targetPos.IsNaN())
        {
            Disappear();
            return;
        }
        Vector3 pos = m_Camera.WorldToUIPoint(targetPos);

        // While fading out, the label freezes at its last position unless the subclass allows
        // movement.
        if (MoveWhileFadingOut || !m_FadingOut)
            m_LastRealPos = new Vector2(pos.x, pos.y);

        if (m_Label.IsNotNULL()) m_Label.Offset = m_LastRealPos;

        // Jump runs after Offset has been rewritten for this frame, so its bounce adds to a fresh
        // position and does not accumulate.
        Jump();
    }

    private float m_StartBlinkTime = -1;

    private void Jump()
    {
        if (!m_Jump) return;

        float ratio = Mathf.Clamp01((Time.time - m_StartFadeTime) / FadeInTime);

        if (ratio > offsetJump)
        {
            if (m_StartBlinkTime < 0) m_StartBlinkTime = Time.time;

            float _ratio = Mathf.Clamp01((Time.time - m_StartBlinkTime) / m_JumpTime);
            bool firstPart = _ratio <= 0.5f;
            // A triangle curve: ratio 0.25 gives an offset of -10, 0.5 gives -20, 0.75 gives -10
            // and 1 gives 0.
            float val = firstPart ? _ratio / 0.5f : 1 - (_ratio - 0.5f) / 0.5f;
            float offsetY = -20f * val;

            if (m_Label.IsNotNULL()) m_Label.Offset = m_Label.Offset + new Vector2(0, offsetY);
            if (Mathf.Approximately(1f, _ratio))
            {
                m_Jump = false;
                m_StartBlinkTime = -1;
            }
        }
    }

    protected void Create(Rect _Rect, string _Value, GUICamera _Camera, AnchorType _AnchorType, bool _Animate, float _LifeTime = -1)
    {
        Create(_Rect);
        m_Text = _Value;
        m_Camera = _Camera;
        m_AnchorType = _AnchorType;
        m_LifeTime = _LifeTime;

        // The balloon ignores input events.
        IgnoreEvents = true;
        m_StartTime = Time.time;
        CreateLabel();

        if (_Animate)
            StartCoroutine(FadeIn());
    }

    private void CreateLabel()
    {
        // A rebuild replaces the old label node rather than editing it.
        if (m_Label.IsNotNULL()) m_Label.Remove();
        Vector3 size = TextStyle.CalcScreenSize(m_Text);
        Rect labelRect = GetRect(m_AnchorType, size);
        m_Label = Create(this, "label", labelRect);
        // The negated anchor offset puts the tracked point at the chosen anchor. For Left with
        // size (100, 20), x spans -100 to 0, so the label ends at the point.
        m_Label.RectInLCS = new Rect(-labelRect.x, -labelRect.y, labelRect.width, labelRect.height);
        CreateLabelContent(m_Label, m_Label.RectInLCS, m_AnchorType, m_Text);
        UpdateLabelPos();
    }

    private Rect GetRect(AnchorType _AnchorType, Vector2 _Size)
    {
        Vector2 r = Vector2.zero;

        switch (_AnchorType)
        {
            case AnchorType.Right: r = new Vector2(0,          _Size.y); break;
            case AnchorType.Left:  r = new Vector2(_Size.x,     _Size.y); break;
            case AnchorType.Center: r = new Vector2(_Size.x / 2, _Size.y); break;
        }

        return new Rect(r.x, r.y, _Size.x, _Size.y);
    }

    protected abstract Vector3 GetTargetPos();
    protected abstract void CreateLabelContent(UINode _Group, Rect _Rect, AnchorType _AnchorType, string _Value);
    protected abstract void FadeInFunc(UINode _Label, AnchorType _AnchorType, float _Phase);
}
