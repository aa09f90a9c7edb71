/*
 * Builds shared texture atlases of slot item images, one per rounded item size and slots type, and
 * counts references to each. CreateAtlas finds or creates the atlas in a static registry and adds
 * a reference, while Remove drops one and destroys the game object once none are left. Creating an
 * atlas sets its sizes, then calls Init and then Preload. Preload packs every item texture for the
 * slots type and then renders a vertically blurred, downscaled copy of the atlas into MotionBlur.
 * GetSprite runs Preload again when a requested sprite is not valid or not loaded.
 */
using System;
using System.Collections.Generic;
using Network;
using UnityEngine;

public class SlotsAtlasManager : SingleAtlas
{
	/// <summary>
	/// Created lazily by the first CreateAtlas call and keyed by the perfect hash of the rounded
	/// item size and the slots type.
	/// </summary>
	private static Dictionary<long, SlotsAtlasManager> m_Atlases = null;

	private SlotsType m_SlotsType;
	private int m_ItemSize;
	private int m_AtlasSize;
	private long m_AtlasHash;
	private Texture2D m_MotionBlur;

	/// <summary>
	/// Counts CreateAtlas calls that have not yet been matched by Remove.
	/// </summary>
	private int References { get; set; }
	private int ItemSize { get { return m_ItemSize; } }
	private int ItemPadding { get { return CalcItemPadding(ItemSize); } }

	public Texture2D MotionBlur { get { return m_MotionBlur; } }
	protected override int AtlasSize { get { return m_AtlasSize; } }
	protected override bool GrowUpBehaviour { get	{ return false;	} }

	public static SlotsAtlasManager CreateAtlas(float _ItemSize, SlotsType _SlotsType)
	{
		// Rounds the requested size into a band so nearby sizes share one atlas, for example 100
		// becomes 128.
		int _intItemSize = CalcItemSize(_ItemSize);
		int _AtlasSize = CalcAtlasSize(_intItemSize);
		long _AtlasHash = Utility.GetPerfectHash(_intItemSize, (int)_SlotsType);

		if (m_Atlases == null)
		{
			m_Atlases = new Dictionary<long, SlotsAtlasManager>();
		}

		// A stored entry that compares equal to null, such as a destroyed Unity object, is
		// replaced by a new atlas.
		if (!m_Atlases.ContainsKey(_AtlasHash) || m_Atlases[_AtlasHash] == null)
		{
			string _strAtlasName = string.Format("SlotsAtlasManager_{0}_{1}", _SlotsType, _intItemSize);
			SlotsAtlasManager _Atlas = Utility.CreateObject<SlotsAtlasManager>(null, _strAtlasName);
			_Atlas.Create(_SlotsType, _intItemSize, _AtlasSize, _AtlasHash);
			m_Atlases[_AtlasHash] = _Atlas;
		}
		// Both new and reused atlases gain one reference here, so each call must be paired with
		// Remove.
		m_Atlases[_AtlasHash].References++;
		return m_Atlases[_AtlasHash];
	}

	public override UIAtlasRect GetSprite(string _StyleName)
	{
		UIAtlasRect _Sprite = base.GetSprite(_StyleName);
		if (_Sprite != null)
		{
			// The sprite is returned even when Preload cannot load it.
			if (!_Sprite.Valid || !_Sprite.Loaded)
			{
				Preload();
			}
		}
		return _Sprite;
	}

	public void Remove()
	{
		DestroyAtlas(m_AtlasHash);
	}

	private void Create(SlotsType _SlotsType, int _ItemSize, int _AtlasSize, long _AtlasHash)
	{
		m_SlotsType = _SlotsType;
		m_ItemSize = _ItemSize;
		m_AtlasSize = _AtlasSize;
		m_AtlasHash = _AtlasHash;
		m_MotionBlur = new Texture2D(1, 1, TextureFormat.ARGB32, false);
		// The fields must be set before this point because ItemSize, AtlasSize and m_SlotsType
		// decide which textures are loaded and how they are packed.
		Init();
		Preload();
	}

	private void Preload()
	{
		string[] _Styles = SlotsUtils.GetItemTypes(m_SlotsType, true);
		// With no item types nothing is packed, and the render queue and the motion blur texture
		// are left untouched.
		if (_Styles == null || _Styles.Length == 0)
		{
			return;
		}
		GenerateStyles(_Styles);
		UpdateRenderQueue();
		CreateMotionBlur();
	}

	private void GenerateStyles(string[] _Styles)
	{
		// Rebuild events are muted while the batch is packed. At most one event is then raised
		// after the loop, and only if m_RebuildRequest is set by that time.
		m_MuteRebuildEvent = true;
		foreach (string _Style in _Styles)
		{
			if (StyleIsLoaded(_Style))
			{
				continue;
			}
			Texture2D _Texture2D = LoadTexture(_Style);
			if (_Texture2D == null)
			{
				continue;
			}

			// The texture is wrapped with DestroyTexture as its unload callback. The sprite
			// rectangle is created or reused through LoadSprite.
			FlushImmidiate(new TexturePackOrder(_Style, new ResourceManager.TexturePtr(_Texture2D, DestroyTexture), LoadSprite(_Style), ItemSize));
		}
		m_MuteRebuildEvent = false;

		if (m_RebuildRequest)
		{
			InvokeRebuildEvent();
		}
	}

	private void CreateMotionBlur()
	{
		Material _Material = new Material(Shader.Find("UI/MotionBlur"));
		// _Count is how many padded items fit across the atlas. For example, item size 128 with
		// padding 10 in a 2048 atlas gives 2048 / 148 ≈ 13.84.
		_Material.SetFloat("_Count", (float)AtlasSize / (ItemSize + ItemPadding * 2));
		_Material.SetTexture("_MaskTex", ResourceManager.Load<Texture2D>("Backgrounds/reel_motion_blur_mask"));

		// The blur works on a copy at half the atlas width and height.
		int _Width = TextureForMaterial.width / 2;
		int _Height = TextureForMaterial.height / 2;

		RenderTexture _RenderTexture = RenderTexture.GetTemporary(_Width, _Height);
		Graphics.Blit(TextureForMaterial as RenderTexture, _RenderTexture);

		// Larger items get more blur passes: 2, 4 or 7.
		int _Iterations;
		if (ItemSize <= 64)
		{
			_Iterations = 2;
		}
		else if (ItemSize <= 128)
		{
			_Iterations = 4;
		}
		else
		{
			_Iterations = 7;
		}

		for (int _ID = 0; _ID < _Iterations; _ID++)
		{
			RenderTexture _Buffer = RenderTexture.GetTemporary(_Width, _Height);
			// Each pass samples at vertical offsets of ±(pass + 1). The previous buffer is
			// released only after the new one has been created; otherwise the pass is skipped and
			// the old texture is kept.
			if (_Buffer.Create())
			{
				Vector2 _Offset = new Vector2(0, _ID + 1);
				Graphics.BlitMultiTap(_RenderTexture, _Buffer, _Material, _Offset, -_Offset);
				RenderTexture.ReleaseTemporary(_RenderTexture);
				_RenderTexture = _Buffer;
			}
		}

		// A final copy halves the height again, so the stored blur is half the atlas width and a
		// quarter of its height.
		RenderTexture _HalfHeightTexture = RenderTexture.GetTemporary(_Width, _Height / 2);
		Graphics.Blit(_RenderTexture, _HalfHeightTexture);
		RenderTexture.ReleaseTemporary(_RenderTexture);
		_RenderTexture = _HalfHeightTexture;

		_RenderTexture.ToTexture2D(m_MotionBlur, false);
		RenderTexture.ReleaseTemporary(_RenderTexture);
	}

	private UIAtlasRect LoadSprite(string _ItemType)
	{
		UIAtlasRect _Sprite;
		if (!m_Sprites.TryGetValue(_ItemType, out _Sprite))
		{
			// An existing sprite is reused, and the sprite is marked loaded in both cases.
			m_Sprites.Add(_ItemType, _Sprite = new UIAtlasRect("slots_" + _ItemType, UIScaleMode.StretchToFill));
		}
		_Sprite.Loaded = true;
		return _Sprite;
	}

	private Texture2D LoadTexture(string _ItemType)
	{
		// The size band picks the texture variant, for example item size 128 loads
		// "Items/<type>[128]" and larger sizes use no suffix.
		string _ResourcePath = "Items/";
		if (ItemSize <= 64)
		{
			_ResourcePath = _ResourcePath + _ItemType + "[64]";
		}
		else if (ItemSize <= 128)
		{
			_ResourcePath = _ResourcePath + _ItemType + "[128]";
		}
		else
		{
			_ResourcePath += _ItemType;
		}
		return ResourceManager.Load<Texture2D>(_ResourcePath);
	}

	private void DestroyTexture(Texture2D _Texture)
	{
		ResourceManager.TexturePtr.UnloadCallback(_Texture);
	}

	protected override void Defragmentation(bool _Force = true)
	{
		// Clears the images from memory whatever value _Force has.
		Print.LogWarning(name + " defragmentation");
		ClearImagesFromMemory();
	}

	protected override RectanglePacker CrtRectanglePacker(int _Width, int _Height)
	{
		// The packer gets the atlas width, the fixed item size and the padding, and the height
		// argument is not passed on.
		return new StraightPacker(_Width, ItemSize, ItemPadding);
	}

	[ContextMenu("ReleaseTextureForMaterial")]
	private void ReleaseTextureForMaterial()
	{
		// Only a RenderTexture is released, and the context menu lets this run from the Inspector.
		RenderTexture _RenderTexture = TextureForMaterial as RenderTexture;
		if (_RenderTexture != null)
		{
			_RenderTexture.Release();
		}
	}

	private static void DestroyAtlas(long _AtlasHash)
	{
		// An unknown hash is ignored, and an entry that compares equal to null is simply dropped.
		if (m_Atlases == null || !m_Atlases.ContainsKey(_AtlasHash))
		{
			return;
		}

		SlotsAtlasManager _Atlas = m_Atlases[_AtlasHash];
		if (_Atlas == null)
		{
			m_Atlases.Remove(_AtlasHash);
			return;
		}

		_Atlas.References--;
		// The entry is removed before the object is destroyed, so the next CreateAtlas builds a
		// new atlas.
		if (_Atlas.References <= 0)
		{
			m_Atlases.Remove(_AtlasHash);
			UnityEngine.Object.Destroy(_Atlas.gameObject);
		}
	}

	private static int CalcAtlasSize(int _ItemSize)
	{
		// The atlas is sized as a square whose side is sqrt(count × padded area), rounded up to
		// whole padded items and capped at 2048. For example, item 64 with padding 5 gives a
		// padded size of 74, and 20 items give sqrt(109520) ≈ 330.9, which rounds up to 5 × 74 =
		// 370.
		int _ItemPadding = CalcItemPadding(_ItemSize);

		int _FullItemSize = _ItemSize + _ItemPadding * 2;
		int _ItemArea = _FullItemSize * _FullItemSize;

		int _ItemsCount = SlotsUtils.GetItemsCount();

		float _ImagesArea = Mathf.Sqrt(_ItemArea * _ItemsCount);
		int _LineSize = Mathf.CeilToInt(_ImagesArea / _FullItemSize) * _FullItemSize;
		return Mathf.Min(_LineSize, 2048);
	}

	private static int CalcItemSize(float _ItemSize)
	{
		if (_ItemSize <= 64) return 64;
		if (_ItemSize <= 128) return 128;
		return 328;
	}

	private static int CalcItemPadding(int _ItemSize)
	{
		// Padding per side uses the same bands as the item size.
		if (_ItemSize <= 64) return 5;
		if (_ItemSize <= 128) return 10;
		return 15;
	}
}
