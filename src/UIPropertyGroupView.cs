/*
 * Builds a list row for a property group: the top item's icon on the left, shown as platinum only
 * when it is platinum and at least one item is owned. A dark overlay covers the icon when the
 * owned count is zero. The name sits in the upper half and the count out of the maximum in the
 * lower half, to the right of the icon.
 */
using UnityEngine;

public class UIPropertyGroupView : UIObjectsListItemSelective
{
    public UIPropertyGroupView()
    {
    }
    public static UIPropertyGroupView Create(UINode _Group, string _ID, Rect _Rect, PropertyGroupInfo _GroupInfo, string _Background)
    {
        UIPropertyGroupView groupItem = UITools.CreateObject<UIPropertyGroupView>(_Group, _ID);
        groupItem.Create(_Rect, _GroupInfo, _Background);
        return groupItem;
    }
    private Rect IconRect
    {
        get
        {
            // A fixed 78×78 icon at (8, 5). The text columns start at 102, clear of it.
            return new Rect(8, 5, 78, 78);
        }
    }

    private void Create(Rect _Rect, PropertyGroupInfo _GroupInfo, string _Background)
    {
        Create(_Rect, _Background);
        UIPropertyIcon.Create(this, "icon", IconRect, new Property(_GroupInfo.TopItem.TypeID), false, _GroupInfo.TopItem.IsPlatinum && _GroupInfo.Count > 0);
        if (_GroupInfo.Count == 0)
        {
            var shadow = UIImage.Create(this, "shadow", IconRect, UIRender.GetStyle("white_pattern"));
            shadow.Color = new Color32(0x10, 0x10, 0x10, 0x80);
        }
        UIText.Create(this, "title", new Rect(102, 10, RectInLCS.width - 102, RectInLCS.height/2 - 10), _GroupInfo.Name, UIRender.GetStyle("property_category_title"));
        // Uses the lower half of the row, ending 10 above the bottom.
        UIText.Create(this, "count", new Rect(102, RectInLCS.height/2, RectInLCS.width - 102, RectInLCS.height/2 - 10),
                        Language.Format("DAILY_QUESTS_DIALOG_PROGRESS_SHORT", _GroupInfo.Count, _GroupInfo.Max), UIRender.GetStyle("property_category_title"));
    }
}
