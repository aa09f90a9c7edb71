/*
 * Shows a titled balance label whose displayed amount counts up toward the value returned by the
 * target callback. Create builds the background, title and label, and starts the displayed amount
 * at the current target. Update must be called each frame: it steps the displayed amount, rewrites
 * the label, and invokes the change callback when the polled target differs from the last one.
 */
using System;
using UnityEngine;

public class UIFancyBalance : UINode {
    private UILabel m_Label;

    private double m_PrevAmount;
    private double m_PrevTarget;

    private Func<double> m_CheckTarget;
    private Action m_TargetChanged;

    public UIFancyBalance() {
    }


    public static UIFancyBalance Create(UINode _Group, string _ID, Rect _Rect, Func<double> _CheckTarget, Action _TargetChanged, string _Text, Vector2 _Scale) {
        var fancyBalance = UITools.CreateObject<UIFancyBalance>(_Group, _ID);

        fancyBalance.Create(_Group, _Rect, _CheckTarget, _TargetChanged, _Text, _Scale);

        return fancyBalance;
    }

    /// <summary>
    /// Unscaled layout size. Create multiplies it by the scale for the background.
    /// </summary>
    public static Vector2 Size {
        get {
            return new Vector2(180.0f, 92.0f);
        }
    }

    public void Create(UINode _Group, Rect _Rect, Func<double> _CheckTarget, Action _TargetChanged, string _Text, Vector2 _Scale) {
        base.Create(_Rect);

        m_CheckTarget = _CheckTarget;
        m_TargetChanged = _TargetChanged;

        UIStyle bgStyle = UIRender.GetStyle("fancy_balance_bg");
        UIStyle labelStyle = UIRender.GetStyle("fancy_balance_label");
        UIStyle titleStyle = UIRender.GetStyle("fancy_balance_title");


        UnityEngine.Rect bgRect = new UnityEngine.Rect(0.0f, 0.0f, Size.x * _Scale.x, Size.y * _Scale.y);

        UIImage.Create(this, "bg", bgRect, bgStyle);

        Rect titleRect = new Rect(0.0f, 0.0f, bgRect.width, 0.5f * bgRect.height);

        UIText.Create(this, "title_label", titleRect, Language.Get(_Text), titleStyle);

        float h = 50.0f * _Scale.y;
        Rect labelRect = new Rect(0.0f, bgRect.height - h, bgRect.width, h);

        // Removes the background style's normal-state padding, so the balance text sits inside the
        // background's margins.
        labelRect = bgStyle.RemovePaddingFromRect(labelRect, UIStyleStateType.Normal);

        m_Label = UILabel.Create(this, "balance_label", labelRect, Utility.ToDisplayCurrencyString(Account.instance.Info.Amount, true, false, false, true, false), labelStyle);

        // Starts fully caught up, so nothing counts up right after creation.
        m_PrevAmount = _CheckTarget();
        m_PrevTarget = m_PrevAmount;
    }

    public void Update() {
        double target = m_CheckTarget();
        double diff = target - m_PrevAmount;

        // Example: a diff of 100 with deltaTime 0.02 steps by (100*10)*0.02 = 20. At a deltaTime
        // of 0.1 or more, the whole diff is applied at once. The fractional part is truncated
        // before scaling, and decreases or gains of 5 or less snap immediately.
        if(diff > 5.0) {
            if(10.0f * Time.deltaTime < 1.0f) {
                diff = ((long)diff * 10L) * (double)Time.deltaTime;
            }

            m_PrevAmount = m_PrevAmount + diff;
        } else {
            m_PrevAmount = target;
        }

        m_Label.Text = Utility.ToDisplayCurrencyString(m_PrevAmount, true, false, false, true, false);

        // The callback fires once per change of the polled value, not per animation step.
        if(m_PrevTarget != target) {
            m_PrevTarget = target;

            if(m_TargetChanged != null) {
                m_TargetChanged();
            }
        }
    }
}
