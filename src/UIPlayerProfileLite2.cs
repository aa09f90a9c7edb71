/*
 * A compact profile variant that differs from its base only in how the avatar is drawn. The
 * flag-based factory routes through CreateWithProps with the private map-based factory as the
 * builder. The avatar hook then draws a centred UIPlayerAvatar2.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPlayerProfileLite2 : UIPlayerProfileLiteBase
{
    new public static UIPlayerProfileLite2 Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, PlayerInfo.PropertyFlag _PropFlags, float _Padding = 0f)
    {
        // No last-message date is passed here. The lambda just forwards whatever CreateWithProps
        // supplies to the private factory.
        return CreateWithProps(_Group, _ID, _Rect, _Profile, _PropFlags, (UINode _Parent, string _NodeID, Rect _NodeRect, PlayerInfo _Profile2, Dictionary<PlayerInfo.PropertyFlag, UIStyle> _Props, bool _Online, float _Padding2, Func<DateTime> _GetLastMessageDate) => Create(_Parent, _NodeID, _NodeRect, _Profile2, _Props, _Online, _Padding2, _GetLastMessageDate), _Padding) as UIPlayerProfileLite2;
    }

    private static UIPlayerProfileLite2 Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, Dictionary<PlayerInfo.PropertyFlag, UIStyle> _Props, bool _Online = false, float _Padding = 0f, Func<DateTime> _GetLastMessageDate = null)
    {
        UIPlayerProfileLite2 uIPlayerProfileLite2 = UITools.CreateObject<UIPlayerProfileLite2>(_Group, _ID);
        uIPlayerProfileLite2.Create(_Rect, _Profile, _Props, _Online, _Padding, _GetLastMessageDate);
        return uIPlayerProfileLite2;
    }

    protected override void CrtUIPlayerAvatar(Rect _Rect, PlayerInfo _Profile, bool _Online)
    {
        // The square's side equals the rect height, and it is centred on the avatar node's origin.
        // For example, a height of 60 gives (-30, -30, 60, 60).
        UIPlayerAvatar2.Create(this.m_AvatarNode, "avatar", new Rect(-_Rect.height / 2f, -_Rect.height / 2f, _Rect.height, _Rect.height), _Profile, _Online);
    }
}
