/*
 * Plays a full-screen effect behind a dimmed, clickable background that can skip it. On creation
 * the color alpha starts at 0 and a half-transparent black button covers the background. The
 * animation fades in over 0.2 s, then allows skipping while the base animation plays, and the
 * post-animation fades back out. Skip works only while allowed: it blocks input, cancels running
 * coroutines, shrinks the model to nothing and fades out before stopping. m_CanSkip is the shared
 * gate and is cleared during fades and on Stop.
 */
using System.Collections;

using UnityEngine;

/*===========================================================================*/
/*===========================================================================*/
public class UISlotsScreenFX : UISlotsFX {
    /*=======================================================================*/
    /* FIELDS                                                                */
    /*=======================================================================*/
    private const int THICKNESS = 1000;
    
    /// <summary>
    /// Alpha attribute that FadeRoutine animates.
    /// </summary>
    private UIAttributeColor m_Color = null;
    /// <summary>
    /// True only while the base animation runs after the fade-in; Skip does nothing otherwise.
    /// </summary>
    private bool m_CanSkip = false;

    /*=======================================================================*/
    /* BUILD                                                                 */
    /*=======================================================================*/
    public static UISlotsScreenFX Create(UINode _Group, string _ID, Rect _Rect, string _FXID) {
        UISlotsScreenFX instance = UITools.CreateObject<UISlotsScreenFX>(_Group, _ID);
        instance.Create(_Rect, _FXID);
        return instance;
    }
    
    /*=======================================================================*/
    /* FUNCTIONS                                                             */
    /*=======================================================================*/
    public override void Stop() {
        m_CanSkip = false;
        base.Stop();
    }

    private void Create(Rect _Rect, string _FXID) {
        Create(_Rect, _FXID, 1f, THICKNESS);

        EnableAttribute(m_Color = new UIAttributeColor(this));
        // Starts fully transparent so the first fade has something to reveal.
        m_Color.Alpha = 0f;

        // The skip button spans the background and is tinted black at alpha 128 of 255, dimming
        // what lies behind.
        UIButton.Create(BackgroundNode, "skip", BackgroundNode.RectInLCS, string.Empty, UIRender.GetStyle("white_pattern"), Skip).Color = new Color32(0, 0, 0, 128);
    }

    private void Skip() {
        if (!m_CanSkip) {
            return;
        }
        
        // Blocks further input so a second click cannot start another skip.
        IgnoreEvents = true;

        // Cancels the running animation before the skip routine takes over.
        StopAllCoroutines();
        
        StartCoroutine(SkipRoutine());
    }
    
    /*=======================================================================*/
    /* ROUTINES                                                              */
    /*=======================================================================*/
    protected override IEnumerator AnimationRoutine() {
        m_CanSkip = false;
        yield return FadeRoutine(1f, 0f, .2f);

        m_CanSkip = true;
        yield return base.AnimationRoutine();
    }

    protected override IEnumerator PostAnimationRoutine() {
        m_CanSkip = false;
        return FadeRoutine(0f, 0f, .2f);
    }

    private IEnumerator SkipRoutine() {
        // Shrinks the model from the node's current scale to zero over 0.3 s with a back ease.
        yield return Coroutines.ScaleCustom(Model.transform, transform.localScale, Vector3.zero, .3f, EaseFunction.EaseInBack);

        yield return FadeRoutine(0f, 0f, .2f);

        Stop();
    }

    private IEnumerator FadeRoutine(float _Alpha, float _Delay, float _Duration) {
        if (m_Color == null) {
            yield break;
        }
        // A zero delay, as every call here passes, skips the wait.
        if (_Delay > float.Epsilon) {
            yield return new WaitForSeconds(_Delay);
        }
        float source = m_Color.Alpha;
        float target = Mathf.Clamp01(_Alpha);
        float time = 0f;
        // Alpha is lerped from its value at the start; e.g. fading 0 to 1 over 0.2 s, a frame 0.05
        // s in sets 0.25, and Lerp clamps any overshoot on the last frame.
        while (time < _Duration) {
            yield return null;
            time += Time.deltaTime;
            m_Color.Alpha = Mathf.Lerp(source, target, time / _Duration);
        }
        // Sets the exact target, which also covers a zero duration where the loop never runs.
        m_Color.Alpha = target;
    }
}
