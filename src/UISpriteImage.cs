/*
 * Shows one region of a texture as an image by handing the base texture image a fixed pixel size
 * and UV rect, instead of deriving them from the texture. Both public Create overloads end in the
 * private Create, which stores these values before the base setup. The overrides then return them,
 * or zero when there is no texture.
 */
using UnityEngine;

public class UISpriteImage : UITextureImage {
    private UISize m_TextureSize;

    private Rect m_UV;

    public static UISpriteImage Create(UINode _Group, string _ID, Rect _Rect, Sprite _Sprite, UISize _TextureSize, Rect _UV, UIScaleMode _ScaleMode = UIScaleMode.StretchToFill, UIReflectType _ReflectType = UIReflectType.None, bool _AlphaIsTransparent = true) {
        UISpriteImage result = UITools.CreateObject<UISpriteImage>(_Group, _ID);
        result.Create(_Rect, _Sprite.texture, _TextureSize, _UV, _ScaleMode, _ReflectType, _AlphaIsTransparent);
        return result;
    }

    public static UISpriteImage Create(UINode _Group, string _ID, Rect _Rect, Sprite _Sprite, UIScaleMode _ScaleMode = UIScaleMode.StretchToFill, UIReflectType _ReflectType = UIReflectType.None, bool _AlphaIsTransparent = true) {
        UISpriteImage result = UITools.CreateObject<UISpriteImage>(_Group, _ID);
        // The UV rect is the sprite rect divided by the texture size and clamped to 0..1. Example:
        // a 32x32 sprite at (64, 0) in a 256x128 texture gives (0.25, 0, 0.125, 0.25).
        result.Create(_Rect, _Sprite.texture, (UISize)_Sprite.rect.size, new Rect(Mathf.Clamp01(_Sprite.rect.x / (float)_Sprite.texture.width), Mathf.Clamp01(_Sprite.rect.y / (float)_Sprite.texture.height), Mathf.Clamp01(_Sprite.rect.width / (float)_Sprite.texture.width), Mathf.Clamp01(_Sprite.rect.height / (float)_Sprite.texture.height)), _ScaleMode, _ReflectType, _AlphaIsTransparent);
        return result;
    }

    private void Create(Rect _Rect, Texture _Texture, UISize _TextureSize, Rect _UV, UIScaleMode _ScaleMode, UIReflectType _ReflectType, bool _AlphaIsTransparent) {
        // The fields are set first, so any call the base setup makes to the overrides below
        // already sees them.
        m_TextureSize = _TextureSize;
        m_UV = _UV;
        base.Create(_Rect, _Texture, _ScaleMode, _ReflectType, _AlphaIsTransparent);
    }

    protected override Rect GetPixelRect() {
        return (Texture == null) ? Rect.zero : new Rect(Vector2.zero, (Vector2)m_TextureSize);
    }

    protected override Rect GetUV() {
        return m_UV;
    }

    /// <summary>
    /// Style, state and suffix are ignored; the size is always the stored one while a texture is
    /// set.
    /// </summary>
    protected override UISize GetSpriteSize(UIStyle _Style, UIStyleStateType _State, UISuffix _Suffix) {
        if (Texture == null) {
            return UISize.Zero;
        }
        return m_TextureSize;
    }
}
