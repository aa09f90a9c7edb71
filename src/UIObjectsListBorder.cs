/*
 * Fills a rect with a single image in the given style; UIObjectsList places two of these inside
 * its draggable, to cover the space before and after its rows.
 */
using UnityEngine;

public class UIObjectsListBorder : UINode
{
    public UIObjectsListBorder() { }

    public static UIObjectsListBorder Create(UINode _Group, string _ID, Rect _Rect, string _Style)
    {
        var view = UITools.CreateObject<UIObjectsListBorder>(_Group, _ID);
        view.Create(_Rect, _Style);
        return view;
    }

    private void Create(Rect _Rect, string _Style)
    {
        base.Create(_Rect);
        UIImage.Create(this, "border", RectInLCS, UIRender.GetStyle(_Style));
    }
}
