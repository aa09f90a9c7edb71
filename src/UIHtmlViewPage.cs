/*
 * Shows a UIHtmlView for a URL inside an inner frame, with 10 units of margin left and right, and
 * removes itself as soon as it is disabled.
 */
using UnityEngine;

internal class UIHtmlViewPage : UINode
{
    private bool m_IsDestroyed;

    public static UIHtmlViewPage Create(UINode _Parent, string _ID, Rect _Rect, string _TermsURL)
    {
        UIHtmlViewPage uIHtmlViewPage = UITools.CreateObject<UIHtmlViewPage>(_Parent, _ID);
        uIHtmlViewPage.Create(_Rect, _TermsURL);
        return uIHtmlViewPage;
    }

    public override bool IsNeedToBeNULL()
    {
        return base.IsNeedToBeNULL() || this.m_IsDestroyed;
    }

    protected override void DoDisable()
    {
        base.DoDisable();
        this.Remove(0f);
        // This flag makes IsNeedToBeNULL report the page as gone from the moment it is disabled.
        this.m_IsDestroyed = true;
    }

    public void Create(Rect _Rect, string _URL)
    {
        base.Create(_Rect);
        UIUtils.CreateInnerFrame(this, base.RectInLCS, delegate(Rect _Area)
        {
            UIHtmlView.Create(this, "view", new Rect(_Area.x + 10f, _Area.y, _Area.width - 20f, _Area.height), _URL, true);
        }, false, null, null);
    }
}
