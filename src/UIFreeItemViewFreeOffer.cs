/// <summary>
/// Base for free-offer store views that counts enabled instances in one static counter shared by
/// every subclass: enabling adds one, disabling subtracts one, and IsOpened is true while the count
/// is above zero. For a non-null item, Create stores the item, skin and compact flag and shows a
/// loading indicator. CreateNoOffers later replaces all children with an icon and a text filling
/// the width to the right of IconRect, unless the node was destroyed.
/// </summary>
public abstract class UIFreeItemViewFreeOffer : UIStoreItemView
{
    private static int m_Enabled;

    public static bool IsOpened
    {
        get
        {
            return m_Enabled > 0;
        }
    }

    protected FreeItem m_Item;

    protected UIStoreSkin m_Skin;

    protected bool m_Compact;

    protected override void DoEnable()
    {
        base.DoEnable();
        ++m_Enabled;
    }

    protected override void DoDisable()
    {
        base.DoDisable();
        --m_Enabled;
    }

    protected virtual void Create(UnityEngine.Rect _Rect, FreeItem _Item, UIStoreSkin _Skin, bool _Compact)
    {
        base.Create(_Rect);

        if(_Item == null)
        {
            return;
        }

        m_Item = _Item;
        m_Skin = _Skin;
        m_Compact = _Compact;

        CreateLoader();
    }

    protected void CreateLoader()
    {
        UILoader.Create(this, "loader", RectInLCS, Language.Get("PLEASE_WAIT"), UIRender.GetStyle("offer_banner_loader"), UIRender.GetStyle("offer_banner_total_text"));
    }

    protected void CreateNoOffers(string _Icon, string _Text)
    {
        if (this.IsNULL())
        {
            return;
        }

        RemoveAllNodes();

        CrtIcon(_Icon, IconRect);
        UIText.Create(this, "desc", new UnityEngine.Rect(IconRect.xMax, 0, RectInLCS.width - IconRect.xMax, RectInLCS.height), _Text, UIRender.GetStyle("store_text_narrow_free_offer_unavaible"), false);
    }
}
