/*
 * Draws a player avatar as a circular image with a coloured outline that stretches to fill its
 * rect. The first factory uses a fixed orange outline, and the second takes the colour from the
 * caller.
 */
using UnityEngine;

public class UIPlayerAvatar2 : UIPlayerAvatarBase {

    private Color m_OutlineColor;

    public static UIPlayerAvatar2 Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, bool _CheckOnline = false) {
        UIPlayerAvatar2 tResult = UITools.CreateObject<UIPlayerAvatar2>(_Group, _ID);
        tResult.Create(_Rect, new Color32(255, 128, 5, 255), _Profile, _CheckOnline);
        return tResult;
    }

    public static UIPlayerAvatar2 Create(UINode _Group, string _ID, Rect _Rect, Color _OutlineColor, PlayerInfo _Profile, bool _CheckOnline = false) {
        UIPlayerAvatar2 tResult = UITools.CreateObject<UIPlayerAvatar2>(_Group, _ID);
        tResult.Create(_Rect, _OutlineColor, _Profile, _CheckOnline);
        return tResult;
    }

    /// <summary>
    /// The outline colour is stored before the base Create because CreateImage reads it when it
    /// builds the circle image.
    /// </summary>
    private void Create(Rect _Rect, Color _OutlineColor, PlayerInfo _Profile, bool _CheckOnline) {
        m_OutlineColor = _OutlineColor;
        Create(_Rect, _Profile, _CheckOnline, UIScaleMode.ScaleToFill);
    }

    protected override IImage CreateImage(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, bool _AlwaysOnScreen) {
        UICircleImage tImage = UICircleImage.Create(_Group, _ID, _Rect, _Style, _AlwaysOnScreen);
        tImage.OutlineColor = m_OutlineColor;
        return tImage;
    }

}
