/*
 * A numeric label that shows a long amount through Utility.ToDisplayCurrencyString and can count
 * from a source value to a new target. SetAmount records the target and either shows it at once or
 * starts an animation. Update advances that animation each frame and fires an optional finish
 * callback when the phase reaches 1. Amount reports the target, and CurrentAmount reports the
 * value on screen.
 */
using UnityEngine;

/// <summary>
/// UI slots amount.
/// </summary>
public class UISlotsAmount : UINode {
    //************************************************************************//

    private bool m_Sign;
    private bool m_SeparateThousands;

    private UIText m_AmountLabel;
    private long m_SourceAmount;
    private long m_TargetAmount;

    private float m_Phase;
    private float m_Duration;
    
    private System.Action m_OnFinishAnimation;
    //************************************************************************//

    public static UISlotsAmount Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, bool _Sign = true, bool _SeparateThousands = false) {
        return Create(_Group, _ID, _Rect, 0, _Style, _Sign, _SeparateThousands);
    }

    public static UISlotsAmount Create(UINode _Group, string _ID, Rect _Rect, long _Amount, UIStyle _Style, bool _Sign = true, bool _SeparateThousands = false) {
        var result = UITools.CreateObject<UISlotsAmount>(_Group, _ID);
        result.Create(_Rect, _Amount, _Style, _Sign, _SeparateThousands);
        return result;
    }

    //************************************************************************//

    /// <summary>
    /// Gets target amount value.
    /// </summary>
    public long Amount {
        get { return m_TargetAmount; }
    }

    public long CurrentAmount {
        // The interpolation multiplies a long by a float, which can lose precision on large
        // amounts, so phase 1 returns the target exactly. For example, source 500, target 800 and
        // phase 0.5 give 650; the cast truncates any fraction.
        get { return m_Phase == 1f ? 
                     m_TargetAmount : 
                     (long)(m_SourceAmount + (m_TargetAmount - m_SourceAmount) * m_Phase);
        }
    }

    public UIStyle Style {
        get { return m_AmountLabel.IsNotNULL() ? m_AmountLabel.TextStyle : UIStyle.none; }
        // The setter gives the label a new UIStyle built from value, not value itself.
        set { if (m_AmountLabel.IsNotNULL()) m_AmountLabel.TextStyle = new UIStyle(value); }
    }

    public Color FontColor {
        get { return Style.FontColor;  }
        set { Style.FontColor = value; }
    }

    //************************************************************************//

    protected override void DoEnable() {
        base.DoEnable();
        // Shows the target on enable, because Update, which draws the intermediate values, does
        // not run while the object is disabled.
        SetAmountLabel(m_TargetAmount);
    }
    
    //************************************************************************//

    public void AddAmount(long _Amount, bool _Relative = false, float _Duration = -1f) {
        // The offset applies to the target, not to the value on screen.
        SetAmount(m_TargetAmount + _Amount, _Relative, _Duration);
    }

    public void RemoveAmount(long _Amount, bool _Relative = false, float _Duration = -1f) {
        SetAmount(m_TargetAmount - _Amount, _Relative, _Duration);
    }

    public void SetAmount(long _Amount, bool _Relative = false, float _Duration = -1f, System.Action _OnFinish = null) {
        // Repeating the current target, or having no label, completes immediately and still calls
        // _OnFinish.
        if (_Amount == m_TargetAmount ||
            m_AmountLabel.IsNULL()) {
            if (_OnFinish != null) _OnFinish(); 
            return;
        }
        
        // Relative mode starts from the value currently shown, which may be partway through an
        // animation; otherwise counting starts at 0.
        long source = _Relative ? CurrentAmount : 0;
        long target = _Amount;
        var delta = System.Math.Abs(target - source);
        
        m_TargetAmount = target;
        
        // Animation needs a positive duration (the default of -1 means none), a change of more
        // than 1 and an active object; otherwise the target is shown at once. When an animation
        // starts here, a pending callback from an earlier animation is replaced without being
        // called.
        if (_Duration > 0 && delta > 1 && gameObject.activeInHierarchy) {
            m_SourceAmount = source;
            m_Duration = _Duration;
            m_OnFinishAnimation = _OnFinish;
            m_Phase = 0f;
        } else {
            SetAmountLabel(m_TargetAmount);
            m_Phase = 1f;
            // An earlier animation's callback runs first, followed by this call's own callback.
            if (m_OnFinishAnimation != null) {
                m_OnFinishAnimation();
                m_OnFinishAnimation = null;
            }
            if (_OnFinish != null) _OnFinish();
        }
    }

    public void SetAmountLabel(long _Amount) {
        if (m_AmountLabel.IsNotNULL()) {
            m_AmountLabel.Text = Utility.ToDisplayCurrencyString(_Amount, false, false, m_SeparateThousands, m_Sign, false);
        }
    }

    //************************************************************************//
    
    private void Create(Rect _Rect, long _Amount, UIStyle _Style, bool _Sign, bool _SeparateThousands) {
        Create(_Rect);

        m_Sign = _Sign;
        m_SeparateThousands = _SeparateThousands;
        m_TargetAmount = _Amount;

        m_AmountLabel = UIText.Create(this, "amount", RectInLCS,
                                      Utility.ToDisplayCurrencyString(m_TargetAmount, false, false, m_SeparateThousands, m_Sign, false),
                                      _Style, false);
    }

    //************************************************************************//

    private void Update() {
        if (m_Phase < 1) {
            // For example, a duration of 2 seconds at 50 frames per second adds 0.01 per frame, so
            // the count takes 100 frames.
            m_Phase = Mathf.Clamp01(m_Phase + Time.deltaTime / m_Duration);
            SetAmountLabel(CurrentAmount);

            // The callback is cleared after it runs so that it fires only once.
            if (m_Phase == 1f &&
                m_OnFinishAnimation != null) {
                m_OnFinishAnimation();
                m_OnFinishAnimation = null;
            }
        }
    }
}
