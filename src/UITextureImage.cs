using System;
using UnityEngine;

/// <summary>
/// An image of a whole texture (a screenshot, a render texture, a downloaded picture) rather than
/// of an atlas sprite: the texture stands in as a one-sprite atlas of its own.
/// </summary>
public class UITextureImage : UIImage
{
	private UIAtlasRect m_TextureSprite;

	public static UITextureImage Create(UINode _Group, string _ID, Rect _Rect, Texture _Texture, UIScaleMode _ScaleMode, UIReflectType _ReflectType = UIReflectType.None, bool _AlphaIsTransparent = true)
	{
		UITextureImage result = UITools.CreateObject<UITextureImage>(_Group, _ID);
		result.Create(_Rect, _Texture, _ScaleMode, _ReflectType, _AlphaIsTransparent);
		return result;
	}

	/// <summary>
	/// Without _AlphaIsTransparent the texture is drawn opaque at full alpha.
	/// </summary>
	protected void Create(Rect _Rect, Texture _Texture, UIScaleMode _ScaleMode, UIReflectType _ReflectType, bool _AlphaIsTransparent)
	{
		UIStyle style = new UIStyle();
		style.StateNormal.ScaleMode = _ScaleMode;
		style.StateNormal.ReflectType = _ReflectType;

		Create(_Rect, UIStyleStateType.Normal, false, style);

		if (_Texture != null)
		{
			m_TextureSprite = new UIAtlasRect(name + "_texture", _ScaleMode);
			m_TextureSprite.Atlas = new UIAtlas { Texture = _Texture };
			m_TextureSprite.UVs = new Rect(0f, 0f, 1f, 1f);
			m_TextureSprite.PixelSize = new UISize(_Texture.width, _Texture.height);
			m_TextureSprite.Scale = 1f;
			m_TextureSprite.Format = _AlphaIsTransparent ? TextureFormat.RGBA32 : TextureFormat.RGB24;
			m_TextureSprite.Loaded = true;
			m_TextureSprite.Valid = true;
		}

		OnSpriteUpdate(m_TextureSprite);
	}

	protected override UISize GetSpriteSize(UIStyle _Style, UIStyleStateType _State, UISuffix _Suffix)
	{
		return m_TextureSprite != null ? m_TextureSprite.PixelSize : UISize.Zero;
	}
}
