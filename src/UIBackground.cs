using UnityEngine;

public class UIBackground : UIImage
{
	/// <summary>
	/// Holds the spot texture currently applied. CreateView compares each new load against it and
	/// skips a rebuild when nothing changed.
	/// </summary>
	[SerializeField]
	private Texture2D m_SpotTex;
	
	private string m_SpotTexID;
	private string m_VipTexID;
	private UIStyle m_Tile;
	private Rect m_Rect;

	public UIBackground() { }
	
	public static UIBackground Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Tile, string _SpotTexID)
	{
		UIBackground BackNode = UITools.CreateObject<UIBackground>(_Group, _ID);
		BackNode.Create(_Rect, _Tile, _SpotTexID);
		
		return BackNode;
	}
	
	protected override void OnWillRenderObject()
	{
		base.OnWillRenderObject();

		// Pushes the base image's current m_Bounding into the material's _Bounding before every
		// render.
		if (m_MaterialDescr != null && m_MaterialDescr.Material != null)
		{
			SetupBounding(m_MaterialDescr.Material);
		}
	}
	
	protected override void DoEnable()
	{
		base.DoEnable();
		
		// Subscribes so a VIP skin switch reloads the texture. DoDisable removes this handler, so
		// the pair stays balanced across enable and disable.
		VipManager.instance.OnVipSkinEnable += CreateView;
		
		CreateView();
	}

	protected override void DoDisable()
	{
		base.DoDisable();
		
		VipManager.instance.OnVipSkinEnable -= CreateView;
	}

	private void Create(Rect _Rect, UIStyle _Tile, string _SpotTexID)
	{
		m_Rect = _Rect;
		m_Tile = _Tile;
		m_SpotTexID = _SpotTexID;
		// For example, a spot ID of "bg" gives a VIP variant ID of "bg@vip".
		m_VipTexID = m_SpotTexID + "@vip";
		
		CreateView();
	}

	private void CreateView()
	{
		Texture2D tempSpotTex = null;
		// Uses the "@vip" texture only while the VIP skin is on. If that load fails or the skin is
		// off, it falls back to the plain ID.
		if (VipManager.instance.VipSkinEnabled)
		{
			tempSpotTex = ResourceManager.Load(m_VipTexID) as Texture2D;
		}
		if (tempSpotTex == null)
		{
			tempSpotTex = ResourceManager.Load(m_SpotTexID) as Texture2D;
		}
		
		// A failed load or the same texture leaves the current view unchanged, so the last good
		// spot texture remains.
		if (tempSpotTex != null && tempSpotTex != m_SpotTex)
		{
			m_SpotTex = tempSpotTex;

			// Rebuilds the underlying image with the rect and tile style saved in Create.
			Create(m_Rect, UIStyleStateType.Normal, false, m_Tile, true, false);
		}
	}

	protected override void OnSpriteUpdate(UIAtlasRect _Sprite)
	{
		base.OnSpriteUpdate(_Sprite);
		
		if (m_MaterialDescr != null && m_MaterialDescr.Material != null)
		{
			SetupMainTex(m_MaterialDescr.Material);
		}
	}

	protected override UIMaterial LoadMaterial()
	{
		// The factory builds a new Material on the shader chosen for the current spot texture. It
		// then binds _SpotTex, the atlas texture as _MainTex, and the bounding vector.
		return new UISpecialMaterial((_Material) => 
				{
					Material onRenderMaterial = new Material(LoadShader(_Material, _Material.ForceBlendMode));
					onRenderMaterial.SetTexture("_SpotTex", m_SpotTex);
					SetupMainTex(onRenderMaterial);
					SetupBounding(onRenderMaterial);
					
					return onRenderMaterial;
				},
				LoadShader,
				GetAttributes(),
				true);
	}
	
	private Shader LoadShader(UIMaterial _Material, bool _ForceBlendMode)
	{
		if (m_SpotTex != null)
		{
			// A spot texture with alpha uses the spot shader and one without uses the tile shader.
			// Forced blending appends "_Blend", for example "UI/BackSpot_Blend", and marks the
			// material Downgraded. With no spot texture loaded, no shader is returned.
			string baseShaderName = m_SpotTex.HasAlpha() ? "UI/BackSpot" : "UI/BackTile";
			if (_ForceBlendMode)
			{
				baseShaderName += "_Blend";
				_Material.Downgraded = true;
			}

			return Shader.Find(baseShaderName);
		}

		return null;
	}

	private void SetupBounding(Material _Material)
	{
		_Material.SetVector("_Bounding", m_Bounding.ToVector4());
	}
	
	private void SetupMainTex(Material _Material)
	{
		// _MainTex is only set for a valid sprite; otherwise the material keeps whatever it had.
		if (Sprite != null && Sprite.Valid)
		{
			_Material.SetTexture("_MainTex", Sprite.Atlas.Texture);
		}
	}
}
