/*
 * Shows one property as a selectable list row, with a 78-unit icon at the left (no count flags)
 * and a localized title filling the rest of the row. The frame is platinum only when the shop item
 * is platinum and the player owns at least one. A missing shop item logs an error and leaves only
 * the background row.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Xml.Schema;

public class UIPropertyTopItemsView : UIObjectsListItemSelective
{
    public static UIPropertyTopItemsView Create(UINode _Group, string _ID, Rect _Rect, Property _Property, string _Background)
    {
        var _node = UITools.CreateObject<UIPropertyTopItemsView>(_Group, _ID);
        _node.Create(_Rect, _Property, _Background);
        return _node;
    }

    private void Create(Rect _Rect, Property _Property, string _Background)
    {
        Create(_Rect, _Background);

        ShopItem item = ShopManager.instance.GetItemByTypeID(_Property.TypeID);

        if (item == null)
        {
            Print.LogError(string.Format("Property item {0} not found.", _Property.TypeID));
            return;
        }

        UIPropertyIcon.Create(this, "icon", new Rect(8.0f, 5.0f, 78.0f, 78.0f), _Property, false, item.IsPlatinum && _Property.Count > 0);

        UIText.Create(this, "title", new Rect(RectInLCS.x + 78.0f + 24.0f, RectInLCS.y, RectInLCS.width - 78.0f - 24.0f, RectInLCS.height), Language.Get("PROPERTY_TOP_ITEM_TITLE"), UIRender.GetStyle("property_category_title"));
    }
}
