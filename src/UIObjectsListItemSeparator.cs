/*
 * A list row that only shows a label with the given text and style. It sets IgnoreEvents on itself
 * before adding the label, and it is built through the static Create like the other rows.
 */
using UnityEngine;

public class UIObjectsListItemSeparator : UIObjectsListItem
{
    public UIObjectsListItemSeparator()
    {

    }

    public static UIObjectsListItemSeparator Create(UINode _Group, string _ID, Rect _Rect, string _Name, UIStyle _Style)
    {
        var view = UITools.CreateObject<UIObjectsListItemSeparator>(_Group, _ID);
        view.Create(_Rect, _Name, _Style);
        return view;
    }

    public void Create(Rect _Rect, string _Name, UIStyle _Style)
    {
        base.Create(_Rect);
        IgnoreEvents = true;
		UILabel.Create(this, "separator", RectInLCS, _Name, _Style);
	}
}
