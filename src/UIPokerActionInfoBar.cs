/*
 * Shows a single line that prompts the local poker action. Create places a 300 by 44 bar centred
 * horizontally on the parent and offset 41 units in y from the parent's centre, adds the label and
 * fills it. RecalculateText stores the check flag, call amount and raise amount, then rebuilds the
 * text from them, so callers can refresh it at any time.
 */
using UnityEngine;
[AddComponentMenu("Scripts/Client/UI/Garbetia/UIPokerActionInfoBar")]
public class UIPokerActionInfoBar : UINode
{
    private UILabel m_label;
    private bool m_Check;
    private long m_Call;
    private long m_Raise;
    /// <summary>
    /// Until Create has made the label, reads return an empty string and writes are ignored.
    /// </summary>
    private string Text
    {
        get
        {
            if (this.m_label.IsNotNULL())
            {
                return this.m_label.Text;
            }
            return string.Empty;
        }
        set
        {
            if (this.m_label.IsNotNULL())
            {
                this.m_label.Text = value;
            }
        }
    }
    public static UIPokerActionInfoBar Instantiate(UINode _Group, bool _Check, long _Call, long _Raise)
    {
        UIPokerActionInfoBar infoBar = UITools.CreateObject<UIPokerActionInfoBar>(_Group, "PokerActionInfoBar");
        infoBar.Create(_Group, _Check, _Call, _Raise);
        return infoBar;
    }
    public void Create(UINode _Group, bool _Check, long _Call, long _Raise)
    {
        // Example: a parent whose centre is (400, 300) gives a bar spanning x 250 to 550 with its
        // y origin at 341.
        base.Create(new Rect(_Group.RectInLCS.center.x - 150f, _Group.RectInLCS.center.y + 41f, 300f, 44f));
        this.m_label = UILabel.Create(this, "infobar_label", this.RectInLCS, string.Empty, UIRender.GetStyle("infobar_label"), false, null);
        this.RecalculateText(_Check, _Call, _Raise);
    }
    public void RecalculateText(bool _Check, long _Call, long _Raise)
    {
        this.m_Check = _Check;
        this.m_Call = _Call;
        this.m_Raise = _Raise;
        this.RecalculateText();
    }
    public void Show()
    {
        if (this.m_label.IsNotNULL())
        {
            base.gameObject.SetActive(true);
        }
    }
    public void Hide()
    {
        if (this.m_label.IsNotNULL())
        {
            base.gameObject.SetActive(false);
        }
    }
    private void RecalculateText()
    {
        // Check takes priority. Otherwise a positive raise offers call-or-raise, and zero or less
        // offers call only; both show the formatted call amount. Example: check false, call 200,
        // raise 0 gives the call-only text with 200.
        string text = string.Empty;
        if (this.m_Check)
        {
            text = Language.Get("POKER_CHECK_OR_RAISE", false, null);
        }
        else if (this.m_Raise > 0L)
        {
            text = Language.Format("POKER_CALL_OR_RAISE", new object[]
            {
                Utility.ToDisplayCurrencyString((double)this.m_Call, true, false, false, true, false)
            });
        }
        else
        {
            text = Language.Format("POKER_CALL", new object[]
            {
                Utility.ToDisplayCurrencyString((double)this.m_Call, true, false, false, true, false)
            });
        }
        this.Text = text;
    }
}
