/*
 * Creates a frame image that ignores input events, using the normal state and fixed flags passed
 * to UIImage.Create.
 */
using UnityEngine;

/// <summary>
/// 此物件可以顯示一個外框
/// </summary>
public class UIFrame : UIImage
{
    /// <summary>
    /// 創造唯一編號的物件
    /// </summary>
    public static UIFrame Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style)
    {
        UIFrame _Self = UITools.CreateObject<UIFrame>(_Group, _ID);
        _Self.Create(_Rect, UIStyleStateType.Normal, true, _Style, true, false);
        _Self.IgnoreEvents = true;
        return _Self;
    }
}
