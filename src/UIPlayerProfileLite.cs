/*
 * Builds a compact player profile node whose content and styling come from the shared base class.
 * One factory expands property flags into a style map through CreateWithProps. The other builds
 * directly from an explicit map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPlayerProfileLite : UIPlayerProfileLiteBase
{
    public static UIPlayerProfileLite Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, PlayerInfo.PropertyFlag _PropFlags, float _Padding = 0, Func<DateTime> _LastMessageDate = default(Func<DateTime>))
    {
        // The dictionary-based Create below is passed as the builder that CreateWithProps calls
        // once the flags are resolved.
        return CreateWithProps(_Group, _ID, _Rect, _Profile, _PropFlags, Create, _Padding, _LastMessageDate) as UIPlayerProfileLite;
    }

    public static UIPlayerProfileLite Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, Dictionary<PlayerInfo.PropertyFlag, UIStyle> _Props, bool _Online = false, float _Padding = 0, Func<DateTime> _LastMessageDate = null)
    {
        UIPlayerProfileLite uIPlayerProfileLite = UITools.CreateObject<UIPlayerProfileLite>(_Group, _ID);
        uIPlayerProfileLite.Create(_Rect, _Profile, _Props, _Online, _Padding, _LastMessageDate);
        return uIPlayerProfileLite;
    }
}
