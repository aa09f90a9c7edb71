/*
 * A full-screen win effect with a dimmed backdrop and a counting payout. Create starts fully
 * transparent, adds a half-transparent black background, initialises the SlotsWinFX with the sound
 * store, attaches a glyph mesh label to the FX payout node and scales it to fit the last payout.
 * AnimationRoutine fades in over 0.2 s, runs the base animation, then counts through up to three
 * payout steps in sequence. PostAnimationRoutine fades back out.
 */
using System.Collections;

using UnityEngine;


public class UISlotsWinFX : UISlotsFX
{
    private const int THICKNESS = 1000;

    private long[] m_Payouts;

    private UIMeshText m_PayoutLabel;
    private UINode m_PayoutPivot;

    private UIAttributeColor m_Color;


    public UISlotsWinFX() { }


    public static UISlotsWinFX Create(UINode _Group, string _ID, Rect _Rect, string _FXID, long[] _Payouts, SlotsSoundStore _SoundStore)
    {
        UISlotsWinFX result = UITools.CreateObject< UISlotsWinFX >(_Group, _ID);
        result.Create(_Rect, _FXID, _Payouts, _SoundStore);
        return result;
    }


    private void Create(Rect _Rect, string _FXID, long[] _Payouts, SlotsSoundStore _SoundStore)
    {
        base.Create(_Rect, _FXID, 1f, THICKNESS);

        // Enable color attribute
        EnableAttribute(m_Color = new UIAttributeColor(this));
        // The effect stays invisible until AnimationRoutine fades it in.
        m_Color.Alpha = 0f;

        // Alpha 128 of 255 dims what lies behind to about half.
        UIImage.Create(BackgroundNode, "background", BackgroundNode.RectInLCS, UIRender.GetStyle("white_pattern")).Color = new Color32(0, 0, 0, 128);

        // Create FX component
        SlotsWinFX fx = FXNode.GetComponent< SlotsWinFX >();
        if(fx == null)
        {
            return;
        }

        fx.Initialize(_SoundStore);

        // Create payout label
        m_PayoutPivot = UITools.AttachNode< UINode >(fx.PayoutNode);
        if(m_PayoutPivot.IsNotNULL() && _Payouts != null && _Payouts.Length > 0)
        {
            m_Payouts = _Payouts;
            m_PayoutLabel = UIMeshText.Create(
                m_PayoutPivot, "payout",
                new Rect(),
                string.Empty,
                false,
                TextAnchor.UpperCenter,
                delegate(string _Symbol)
                {
                    // Each character maps to a glyph sprite path. Only digits, '$' and ',' are
                    // accepted.
                    return "Glyphs/FX/fx_glyph_" + UICustomText.GetSymbolName(_Symbol);
                }, "0123456789$,");

            // Calculate scale
            UISize labelSize = m_PayoutLabel.CalcSize(Utility.ToDisplayCurrencyString(_Payouts[_Payouts.Length - 1]));
            // This is the ratio of the label width to 90% of the effect width, with 1 when the
            // width is zero.
            float xScale = RectInLCS.width > 0f ? labelSize.width / (RectInLCS.width * 0.9f) : 1f;
            float yScale = RectInLCS.height > 0f ? labelSize.height / RectInLCS.height : 1f;
            // The scale is divided by at least 1.4. A 900-wide label in a 500-wide effect gives
            // 900 / 450 = 2, so it is halved.
            m_PayoutLabel.transform.localScale /= Mathf.Max(1.4f, xScale, yScale);
        }
    }

    protected override IEnumerator AnimationRoutine()
    {
        yield return FadeRoutine(1f, 0.2f);
        yield return base.AnimationRoutine();

        // Update payout text
        if(m_PayoutLabel.IsNotNULL() && m_Payouts != null)
        {
            if(m_Payouts.Length >= 1)
            {
                // The first step counts 0 to Payouts[0] over 2.58 s. Later steps wait 1.35 s and
                // count on from the previous value.
                yield return PayoutRoutine(0f, 2.58f, 0, m_Payouts[0]);
            }
            if(m_Payouts.Length >= 2)
            {
                yield return PayoutRoutine(1.35f, 2.1f, m_Payouts[0], m_Payouts[1]);
            }
            if(m_Payouts.Length >= 3)
            {
                yield return PayoutRoutine(1.35f, 2.5f, m_Payouts[1], m_Payouts[2]);
            }
        }
    }

    protected override IEnumerator PostAnimationRoutine()
    {
        return FadeRoutine(0f, 0.2f);
    }

    private IEnumerator PayoutRoutine(float _Delay, float _Duration, long _Source, long _Target)
    {
        if(m_PayoutLabel.IsNULL())
        {
            yield break;
        }

        // A zero or negative delay skips the wait entirely.
        if(_Delay > float.Epsilon)
        {
            yield return new WaitForSeconds(_Delay);
        }

        long delta = _Target - _Source;
        float time = 0f;
        while(time < _Duration)
        {
            yield return null;
            time += Time.deltaTime;
            // This interpolates linearly. From 100 to 300 over 2.1 s, the label shows 200 at 1.05
            // s.
            double payout = _Source + delta * (time / _Duration);
            m_PayoutLabel.Text = Utility.ToDisplayCurrencyString(payout);
        }
        // The exact target is written after the loop, so the last shown value is always _Target.
        m_PayoutLabel.Text = Utility.ToDisplayCurrencyString(_Target);
    }

    private IEnumerator FadeRoutine(float _Alpha, float _Duration)
    {
        if(m_Color == null)
        {
            yield break;
        }

        // The fade starts from the current alpha, so it continues from wherever an earlier fade
        // stopped.
        float source = m_Color.Alpha;
        float target = Mathf.Clamp01(_Alpha);
        float time = 0f;
        while(time < _Duration)
        {
            yield return null;
            time += Time.deltaTime;
            m_Color.Alpha = Mathf.Lerp(source, target, time / _Duration);
        }
        m_Color.Alpha = target;
    }
}
