using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Packs loaded textures into shared atlas textures at run time. Orders are queued by PackQueue
/// and packed before the atlases are drawn (UpdateRenderQueue, every LateUpdate), or at once by
/// FlushImmidiate. Each sprite records its atlas, packer, rect id and UVs. When no atlas has room,
/// a new one is started (NewAtlasBehaviour) after freeable sprites were dropped; an order that
/// still does not fit is reported to OnImageLoaded as failed.
/// </summary>
public abstract partial class UIRuntimeAtlas : MonoBehaviour
{
	#region Structs / classes

	/// <summary>
	/// One atlas texture with its packer. With GrowUpBehaviour the texture starts small and doubles
	/// up to AtlasSize as its sprites need; UVs are then set again for the new size.
	/// </summary>
	protected class AtlasPage
	{
		public UIAtlas Atlas = new UIAtlas();
		public RectanglePacker Packer;
		public int Size;
		public readonly Dictionary<UIAtlasRect, RectanglePacker.Rectangle> Rects = new Dictionary<UIAtlasRect, RectanglePacker.Rectangle>();
	}

	#endregion

	#region Members

	private const int MIN_GROW_SIZE = 256;
	private const int PADDING = 1;

	protected Dictionary<string, UIAtlasRect> m_Sprites = new Dictionary<string, UIAtlasRect>();
	protected List<AtlasPage> m_AtlasList = new List<AtlasPage>();

	private List<TexturePackOrder> m_Queue = new List<TexturePackOrder>();
	private bool m_Initialized;

	/// <summary>
	/// The atlases that are alive and enabled.
	/// </summary>
	private static readonly List<UIRuntimeAtlas> s_Atlases = new List<UIRuntimeAtlas>();

	#endregion

	#region Properties

	protected abstract int AtlasSize { get; }
	protected abstract bool GrowUpBehaviour { get; }
	protected abstract bool NewAtlasBehaviour { get; }

	#endregion

	#region Abstract

	protected abstract void Defragmentation(bool _Force = true);
	protected abstract void OnImageLoaded(TexturePackOrder _Item, bool _Failed);
	protected abstract void OnImageClear();
	protected abstract IEnumerable<UIAtlasRect> FreeableSprites();
	protected abstract RectanglePacker CrtRectanglePacker(int _Width, int _Height);

	#endregion

	#region Public

	protected UIRuntimeAtlas()
	{
		s_Atlases.Add(this);
	}

	/// <summary>
	/// Frees the atlases of every runtime atlas (at most once a minute each unless forced), so
	/// they are packed again from what is on screen.
	/// </summary>
	public static void DefragmentateAtlases(bool _Force = false)
	{
		s_Atlases.RemoveAll(_Atlas => _Atlas == null);
		foreach (UIRuntimeAtlas atlas in s_Atlases.ToArray())
		{
			atlas.Defragmentation(_Force);
		}
	}

	/// <summary>
	/// Starts the first atlas; packing calls it too, so it may run more than once.
	/// </summary>
	public void Init()
	{
		if (m_Initialized)
		{
			return;
		}
		m_Initialized = true;

		if (m_AtlasList.Count == 0)
		{
			CreatePage();
		}
	}

	/// <summary>
	/// Queues orders to be packed before the next draw of the atlases.
	/// </summary>
	public void PackQueue(List<TexturePackOrder> _Orders)
	{
		if (_Orders != null)
		{
			m_Queue.AddRange(_Orders);
		}
	}

	/// <summary>
	/// Packs one order now.
	/// </summary>
	public void FlushImmidiate(TexturePackOrder _Order)
	{
		Init();
		Pack(_Order);
	}

	public void UpdateRenderQueue()
	{
		OnPreRenderQueue();

		foreach (AtlasPage page in m_AtlasList)
		{
			Texture2D texture = page.Atlas.Texture as Texture2D;
			if (texture != null)
			{
				texture.Apply();
			}
		}
	}

	/// <summary>
	/// Draws a new texture into the place the sprite already holds, scaled to it.
	/// </summary>
	public void RerenderSprite(UIAtlasRect _Sprite, ResourceManager.TexturePtr _Texture)
	{
		AtlasPage page = FindPage(_Sprite);
		if (page == null || _Texture == null || _Texture.Ptr == null)
		{
			_Sprite.Valid = false;
			return;
		}

		RectanglePacker.Rectangle rect = page.Rects[_Sprite];
		Blit(_Texture.Ptr, page, rect);
		_Texture.Destroy();
		_Sprite.Valid = true;
	}

	/// <summary>
	/// Drops every atlas texture; the sprites on them become invalid.
	/// </summary>
	public void RemoveAllAtlases()
	{
		foreach (AtlasPage page in m_AtlasList)
		{
			foreach (UIAtlasRect sprite in page.Rects.Keys)
			{
				Detach(sprite);
			}
			if (page.Atlas.Texture != null)
			{
				Destroy(page.Atlas.Texture);
			}
		}

		m_AtlasList.Clear();
		m_Initialized = false;
	}

	/// <summary>
	/// Frees every packed sprite and drops the queued orders, then tells the atlas owner.
	/// </summary>
	public void ClearImagesFromMemory()
	{
		foreach (TexturePackOrder order in m_Queue)
		{
			order.Texture.Destroy();
		}
		m_Queue.Clear();

		foreach (AtlasPage page in m_AtlasList)
		{
			foreach (UIAtlasRect sprite in new List<UIAtlasRect>(page.Rects.Keys))
			{
				Detach(sprite);
			}
			page.Rects.Clear();
			page.Packer = CrtRectanglePacker(AtlasSize, AtlasSize);
		}

		foreach (UIAtlasRect sprite in m_Sprites.Values)
		{
			if (sprite != null)
			{
				sprite.Valid = false;
			}
		}

		OnImageClear();
	}

	#endregion

	#region Protected

	/// <summary>
	/// Packs the queued orders; packing may queue more, which are taken in the same pass.
	/// </summary>
	protected virtual void UpdateQueue()
	{
		while (m_Queue.Count > 0)
		{
			List<TexturePackOrder> queue = m_Queue;
			m_Queue = new List<TexturePackOrder>();

			Init();
			foreach (TexturePackOrder order in queue)
			{
				Pack(order);
			}
		}
	}

	protected virtual void OnPreRenderQueue()
	{
		UpdateQueue();
	}

	protected virtual void LateUpdate()
	{
		UpdateRenderQueue();
	}

	protected virtual void OnEnable()
	{
		if (!s_Atlases.Contains(this))
		{
			s_Atlases.Add(this);
		}
	}

	protected virtual void OnDisable()
	{
		s_Atlases.Remove(this);
	}

	#endregion

	#region Private

	private void Pack(TexturePackOrder _Order)
	{
		Texture2D texture = _Order.Texture != null ? _Order.Texture.Ptr : null;
		UIAtlasRect sprite = _Order.Img;
		if (texture == null || sprite == null)
		{
			OnImageLoaded(_Order, true);
			return;
		}

		// A sprite packed again leaves its old place first.
		AtlasPage oldPage = FindPage(sprite);
		if (oldPage != null)
		{
			RemoveFromPage(oldPage, sprite);
		}

		// Scales down to MaxSize wide, and to the atlas size on the longer side.
		float scale = 1f;
		if (_Order.MaxSize < texture.width)
		{
			scale = (float)_Order.MaxSize / texture.width;
		}
		int longer = Mathf.Max(texture.width, texture.height);
		if (longer * scale > AtlasSize - PADDING * 2)
		{
			scale = (float)(AtlasSize - PADDING * 2) / longer;
		}
		int width = Mathf.Max(1, Mathf.RoundToInt(texture.width * scale));
		int height = Mathf.Max(1, Mathf.RoundToInt(texture.height * scale));

		AtlasPage page;
		RectanglePacker.Point placement;
		if (!TryPlace(width, height, out page, out placement))
		{
			_Order.Texture.Destroy();
			sprite.Valid = false;
			OnImageLoaded(_Order, true);
			return;
		}

		RectanglePacker.Rectangle rect = new RectanglePacker.Rectangle(placement.X + PADDING, placement.Y + PADDING, width, height);
		Grow(page, rect.Right + PADDING, rect.Bottom + PADDING);
		page.Rects[sprite] = rect;

		sprite.Packer = page.Packer;
		sprite.AtlasRectId = placement.RectId;
		sprite.Atlas = page.Atlas;
		sprite.UVs = ToUV(page, rect);
		sprite.Format = texture.format;

		Blit(texture, page, rect);
		_Order.Texture.Destroy();

		sprite.Valid = true;
		OnImageLoaded(_Order, false);
	}

	private bool TryPlace(int _Width, int _Height, out AtlasPage _Page, out RectanglePacker.Point _Placement)
	{
		int width = _Width + PADDING * 2;
		int height = _Height + PADDING * 2;

		foreach (AtlasPage page in m_AtlasList)
		{
			if (page.Packer.TryPack(width, height, out _Placement))
			{
				_Page = page;
				return true;
			}
		}

		// Sprites nobody shows make room first.
		foreach (UIAtlasRect sprite in new List<UIAtlasRect>(FreeableSprites()))
		{
			AtlasPage page = FindPage(sprite);
			if (page == null)
			{
				continue;
			}
			RemoveFromPage(page, sprite);
			if (page.Packer.TryPack(width, height, out _Placement))
			{
				_Page = page;
				return true;
			}
		}

		if (NewAtlasBehaviour || m_AtlasList.Count == 0)
		{
			AtlasPage page = CreatePage();
			if (page.Packer.TryPack(width, height, out _Placement))
			{
				_Page = page;
				return true;
			}
		}

		_Page = null;
		_Placement = null;
		return false;
	}

	private AtlasPage CreatePage()
	{
		AtlasPage page = new AtlasPage();
		page.Packer = CrtRectanglePacker(AtlasSize, AtlasSize);
		page.Size = GrowUpBehaviour ? Mathf.Min(MIN_GROW_SIZE, AtlasSize) : AtlasSize;
		page.Atlas.Texture = CreateTexture(page.Size);
		m_AtlasList.Add(page);
		return page;
	}

	private Texture2D CreateTexture(int _Size)
	{
		Texture2D texture = new Texture2D(_Size, _Size, TextureFormat.RGBA32, false);
		texture.name = name + "_atlas";
		texture.SetPixels32(new Color32[_Size * _Size]);
		return texture;
	}

	/// <summary>
	/// Doubles a growing atlas until it holds the given extent, keeping its pixels.
	/// </summary>
	private void Grow(AtlasPage _Page, int _Right, int _Bottom)
	{
		int size = _Page.Size;
		while ((size < _Right || size < _Bottom) && size < AtlasSize)
		{
			size = Mathf.Min(size * 2, AtlasSize);
		}
		if (size == _Page.Size)
		{
			return;
		}

		Texture2D old = _Page.Atlas.Texture as Texture2D;
		Texture2D texture = CreateTexture(size);
		if (old != null)
		{
			texture.SetPixels(0, 0, old.width, old.height, old.GetPixels());
			Destroy(old);
		}

		_Page.Size = size;
		_Page.Atlas.Texture = texture;

		foreach (KeyValuePair<UIAtlasRect, RectanglePacker.Rectangle> pair in _Page.Rects)
		{
			pair.Key.UVs = ToUV(_Page, pair.Value);
		}
	}

	private static Rect ToUV(AtlasPage _Page, RectanglePacker.Rectangle _Rect)
	{
		float size = _Page.Size;
		return new Rect(_Rect.X / size, _Rect.Y / size, _Rect.Width / size, _Rect.Height / size);
	}

	/// <summary>
	/// Copies the texture into the rect, sampling the nearest source pixel when sizes differ.
	/// </summary>
	private static void Blit(Texture2D _Source, AtlasPage _Page, RectanglePacker.Rectangle _Rect)
	{
		Texture2D target = _Page.Atlas.Texture as Texture2D;
		if (target == null)
		{
			return;
		}

		Color[] source = _Source.GetPixels();
		if (source == null || source.Length < _Source.width * _Source.height)
		{
			return;
		}

		Color[] pixels = new Color[_Rect.Width * _Rect.Height];
		for (int y = 0; y < _Rect.Height; y++)
		{
			int sy = Mathf.Min(_Source.height - 1, y * _Source.height / _Rect.Height);
			for (int x = 0; x < _Rect.Width; x++)
			{
				int sx = Mathf.Min(_Source.width - 1, x * _Source.width / _Rect.Width);
				pixels[y * _Rect.Width + x] = source[sy * _Source.width + sx];
			}
		}

		target.SetPixels(_Rect.X, _Rect.Y, _Rect.Width, _Rect.Height, pixels);
	}

	private AtlasPage FindPage(UIAtlasRect _Sprite)
	{
		if (_Sprite == null)
		{
			return null;
		}

		foreach (AtlasPage page in m_AtlasList)
		{
			if (page.Rects.ContainsKey(_Sprite))
			{
				return page;
			}
		}

		return null;
	}

	private void RemoveFromPage(AtlasPage _Page, UIAtlasRect _Sprite)
	{
		_Page.Packer.RemoveRect(_Sprite.AtlasRectId);
		_Page.Rects.Remove(_Sprite);
		Detach(_Sprite);
	}

	private static void Detach(UIAtlasRect _Sprite)
	{
		_Sprite.Valid = false;
		_Sprite.Packer = null;
		_Sprite.Atlas = null;
	}

	#endregion
}
