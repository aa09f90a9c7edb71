/*
 * Holds the serializable image settings of a UI style state and lazily caches the screen size,
 * size rect and scale taken from the atlas sprite. GetScreenSize and Scale first call
 * ValidateCache, which drops the cache when the loaded sprite, its suffix set, its size rect or
 * its scale no longer match. On an empty cache they seed a default, register a callback with
 * AtlasManager and unregister it at once, so the cache only takes the sprite's values if the
 * callback runs during Register. Changing the image name or the sprite request also clears the
 * cache.
 */
using System;
using UnityEngine;

[Serializable]
public class UIStyleState
{
	public UIStyleState()
	{
		this.ColorMask = Color.white;
	}

	/// <summary>
	/// Copies only the serialized settings, so the copy recomputes its cached sizes. A null source
	/// leaves the field defaults: a white mask and an empty name.
	/// </summary>
	public UIStyleState(UIStyleState _StyleState)
	{
		if (_StyleState == null)
		{
			return;
		}
		this.ImageName = _StyleState.ImageName;
		this.ScaleMode = _StyleState.ScaleMode;
		this.ReflectType = _StyleState.ReflectType;
		this.ColorMask = _StyleState.ColorMask;
	}

	public ImageRequest SpriteRequest
	{
		get
		{
			return this.m_SpriteRequest;
		}
		set
		{
			this.m_SpriteRequest = value;
			this.CleanSizeCache();
		}
	}

	public string ImageName
	{
		get
		{
			return this.SpriteName;
		}
		set
		{
			// Assigning the same name keeps the cache, while the request setter above always
			// clears it.
			if (this.SpriteName != value)
			{
				this.SpriteName = value;
				this.CleanSizeCache();
			}
		}
	}

	public UISize GetScreenSize(RectOffset _Overflow, bool _PixelPerfect, UISuffix _ForceSuffix = UISuffix.None)
	{
		this.ValidateCache(_ForceSuffix);
		if (this.m_ScreenSize == null)
		{
			// The default 1x1 stays as the result when the callback does not run or receives no
			// sprite.
			this.m_ScreenSize = new UISize?(new UISize(1f, 1f));
			Action<UIAtlasRect> action = delegate(UIAtlasRect _Sprite)
			{
				if (_Sprite != null)
				{
					Rect pixelRect = this.GetPixelRect(_Overflow, _Sprite);
					// Example: a 100x50 size rect with zero overflow and scale 2 gives a 50x25
					// screen size. Pixel-perfect mode divides by the camera pixel size instead.
					float scale = (!_PixelPerfect) ? _Sprite.Scale : UICamera.pixelSize;
					this.m_ScreenSize = new UISize?(new UISize(pixelRect.width / scale, pixelRect.height / scale));
					this.m_SizeRect = new Rect?(_Sprite.SizeRect);
				}
			};
			AtlasManager.instance.Register(this.ImageName, this.ScaleMode, this.SpriteRequest, action, true, _ForceSuffix);
			AtlasManager.instance.Unregister(action);
		}
		return this.m_ScreenSize.Value;
	}

	public float Scale()
	{
		this.ValidateCache(UISuffix.None);
		if (this.m_Scale == null)
		{
			this.m_Scale = new float?(1f);
			Action<UIAtlasRect> action = delegate(UIAtlasRect _Sprite)
			{
				if (_Sprite != null)
				{
					this.m_Scale = new float?(_Sprite.Scale);
				}
			};
			AtlasManager.instance.Register(this.ImageName, this.ScaleMode, this.SpriteRequest, action, true, UISuffix.None);
			AtlasManager.instance.Unregister(action);
		}
		return this.m_Scale.Value;
	}

	private Rect GetPixelRect(RectOffset _Overflow, UIAtlasRect _Sprite)
	{
		if (_Sprite == null)
		{
			Print.LogError("_Sprite is null!");
			return default(Rect);
		}
		if (_Overflow == null)
		{
			Print.LogError("_Overflow is null!");
			return default(Rect);
		}
		float scale = _Sprite.Scale;
		// Overflow is multiplied by the sprite scale and truncated to whole pixels before it is
		// cut from the size rect, so left 3 at scale 1.5 becomes 4.
		RectOffset rectOffset = new RectOffset((int)((float)_Overflow.left * scale), (int)((float)_Overflow.right * scale), (int)((float)_Overflow.top * scale), (int)((float)_Overflow.bottom * scale));
		return rectOffset.Remove(_Sprite.SizeRect);
	}

	private void ValidateCache(UISuffix _DefaultSuffix)
	{
		UIAtlasRect loadedSprite = AtlasManager.instance.GetLoadedSprite(this.ImageName, this.SpriteRequest, _DefaultSuffix);
		if (loadedSprite == null || !loadedSprite.Loaded || loadedSprite.SuffixSet.Set != AtlasManager.instance.GetCurrentSuffixes(_DefaultSuffix).Set || (this.m_SizeRect != null && !ExtensionRect.ApproximatelyEquals(loadedSprite.SizeRect, this.m_SizeRect.Value)) || (this.m_Scale != null && !Mathf.Approximately(this.m_Scale.Value, loadedSprite.Scale)))
		{
			this.CleanSizeCache();
		}
	}

	private void CleanSizeCache()
	{
		this.m_ScreenSize = null;
		this.m_SizeRect = null;
		this.m_Scale = null;
	}

	[NonSerialized]
	private ImageRequest m_SpriteRequest;

	[Obsolete("This field is only for serializing! Use ImageName instead.", false)]
	public string SpriteName = string.Empty;

	public UIScaleMode ScaleMode;

	public Color ColorMask = Color.white;

	public UIReflectType ReflectType;

	private UISize? m_ScreenSize;

	private Rect? m_SizeRect;

	private float? m_Scale;
}
