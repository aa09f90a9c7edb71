/*
 * Draws a player avatar through a named mask, using frame and image colours, a start-to-end colour
 * gradient, a shadow colour, an offset and a size. Online checking is always off, and the image
 * stretches to fill its rect. All styling values are stored first and used by CreateImage.
 */
using UnityEngine;

public class UIPlayerAvatarMasked : UIPlayerAvatarBase {

    private string m_MaskName;

    private Color m_FrameColor;
    private Color m_ImageColor;

    private Color m_StartColor;
    private Color m_EndColor;
    private Color m_ShadowColor;

    private Vector2 m_Offset;
    private float m_Size;
    
    public static UIPlayerAvatarMasked Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, string _MaskName, Color _FrameColor, Color _ImageColor, Color _StartColor, Color _EndColor, Color _ShadowColor, Vector2 _Offset, float _Size = 0f) {
        UIPlayerAvatarMasked tResult = UITools.CreateObject<UIPlayerAvatarMasked>(_Group, _ID);
        tResult.Create(_Rect, _Profile, _MaskName, _FrameColor, _ImageColor, _StartColor, _EndColor, _ShadowColor, _Offset, _Size);
        return tResult;
    }

    /// <summary>
    /// Every styling field is set before the base Create, because CreateImage reads them when it
    /// builds the masked image.
    /// </summary>
    private void Create(Rect _Rect, PlayerInfo _Profile, string _MaskName, Color _FrameColor, Color _ImageColor, Color _StartColor, Color _EndColor, Color _ShadowColor, Vector2 _Offset, float _Size) {
        m_MaskName = _MaskName;
        m_FrameColor = _FrameColor;
        m_ImageColor = _ImageColor;
        
        m_StartColor = _StartColor;
        m_EndColor = _EndColor;
        m_ShadowColor = _ShadowColor;
        m_Offset = _Offset;
        m_Size = _Size;
        Create(_Rect, _Profile, false, UIScaleMode.ScaleToFill);
    }

    protected override IImage CreateImage(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, bool _AlwaysOnScreen) {
        // The node is always named "avatar" whatever _ID is passed, and the same rect is used for
        // both the image and the mask.
        return UIImageMasked.Create(_Group, "avatar", _Rect, _Style, m_MaskName, _Rect, m_FrameColor, m_ImageColor, m_StartColor, m_EndColor, m_ShadowColor, m_Offset, m_Size);
    }
}
