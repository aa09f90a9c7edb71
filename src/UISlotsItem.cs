/*
 * Renders one slot symbol whose shader receives a blur phase and a sprite colour through a
 * per-renderer property block. Extra UV channels carry limits taken from its reel and reel group
 * in world space. Create or Initialize caches the reel and group rects and rotations. Each render
 * compares them again and rebuilds the UVs only when one has moved or turned. The item can also
 * show a jackpot stars label, which is created lazily, faded in, and hidden again once the symbol
 * is anything other than '!'.
 */
using System;
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
public class UISlotsItem : UISlotsSprite {

	/// <summary>
	/// Shader property IDs, resolved once in DoAwake.
	/// </summary>
	private int m_MaterialBlurPhaseID;
	private int m_MaterialSpriteColorID;
	private MaterialPropertyBlock m_PropertyBlock;

	[SerializeField]
	[Range(0f, 1f)]
	[AnimationProperty("Blur Phase")]
	private float m_BlurPhase;
	/// <summary>
	/// Last blur phase pushed to the property block, so an unchanged phase is not set again on each
	/// render.
	/// </summary>
	private float m_PrevBlurPhase;

	[SerializeField]
	[AnimationProperty("Sprite Active")]
	private bool m_SpriteActive;

	[SerializeField]
	[AnimationProperty("Sprite Color")]
	private Color m_SpriteColor;

	[SerializeField]
	[HideInInspector]
	private int m_Row;

	[SerializeField]
	[HideInInspector]
	private int m_Col;

	[SerializeField]
	[HideInInspector]
	private UINode m_Reel;

	[SerializeField]
	[HideInInspector]
	private UINode m_ReelGroup;

	[SerializeField]
	[HideInInspector]
	private UISpecialMaterial m_SharedMaterial;

	private Texture2D m_MotionBlur;
	/// <summary>
	/// World-space rects and rotations of the reel and reel group as last seen, which
	/// OnWillRenderObject compares against to detect movement.
	/// </summary>
	private Rect m_ReelRect;
	private Quaternion m_ReelRotation;
	private Rect m_ReelGroupRect;
	private Quaternion m_ReelGroupRotation;
	private UIGlyphText m_StarsLabel;
	private IEnumerator m_ShowStarsRoutine;

	public static UISlotsItem Create(UINode _Group, string _ID, Rect _Rect, UINode _Reel, UINode _ReelGroup, SlotsType _SlotsType, int _Col, int _Row, SlotsAtlasManager _Atlas, UIMaterial _Material)
	{
		UISlotsItem instance = UITools.CreateObject<UISlotsItem>(_Group, _ID);
		instance.Create(_Rect, _Reel, _ReelGroup, _SlotsType, _Col, _Row, _Atlas, _Material);
		return instance;
	}

	public bool SpriteActive
	{
		get
		{
			return m_SpriteActive;
		}

		set
		{
			m_SpriteActive = value;
		}
	}

	public Color SpriteColor
	{
		get
		{
			return m_SpriteColor;
		}

		set
		{
			m_SpriteColor = value;
		}
	}

	public int Row
	{
		get
		{
			return m_Row;
		}

		set
		{
			m_Row = value;
		}
	}

	public int Col
	{
		get
		{
			return m_Col;
		}
	}

	public float BlurPhase
	{
		get
		{
			return m_BlurPhase;
		}

		set
		{
			// Values outside 0..1 are clamped, e.g. 1.4 becomes 1.
			m_BlurPhase = Mathf.Clamp01(value);
		}
	}

	public void Initialize(SlotsAtlasManager _Atlas, UIMaterial _Material)
	{
		// Repeats the caching done by Create for an item whose reel references are already set,
		// then runs base initialization.
		m_MotionBlur = _Atlas != null ? _Atlas.MotionBlur : null;
		m_SharedMaterial = _Material as UISpecialMaterial;

		if (m_Reel.IsNotNULL())
		{
			m_ReelRect = m_Reel.RectInWCS;
			m_ReelRotation = m_Reel.transform.rotation;
		}

		if (m_ReelGroup.IsNotNULL())
		{
			m_ReelGroupRect = m_ReelGroup.RectInWCS;
			m_ReelGroupRotation = m_ReelGroup.transform.rotation;
		}

		base.Initialize(_Atlas);
	}

	public void ShowStars(bool _Instant = false)
	{
		// A running fade is stopped first, so two fades never write the alpha at once.
		if (m_ShowStarsRoutine != null)
		{
			StopCoroutine(m_ShowStarsRoutine);
			m_ShowStarsRoutine = null;
		}

		if (ItemInfo == null)
			return;

		CreateStars();

		m_StarsLabel.gameObject.SetActive(true);
		// A zero star count shows an empty label.
		m_StarsLabel.Text = (ItemInfo.Stars != 0L) ? ItemInfo.Stars.ToString() : string.Empty;
		// The stars are read before ItemInfo is replaced by a '!' symbol. OnItemInfoChanged hides
		// the label for any other symbol.
		ItemInfo = new SlotsItemInfo('!');

		// Inactive objects cannot run coroutines, so the label jumps straight to full alpha.
		if (_Instant || !gameObject.activeInHierarchy)
			m_StarsLabel.Alpha = 1F;
		else
			StartCoroutine(ShowStarsRoutine(1F, 0.2F));
	}

	protected override void DoAwake()
	{
		base.DoAwake();

		m_MaterialBlurPhaseID = Shader.PropertyToID("_BlurPhase");
		m_MaterialSpriteColorID = Shader.PropertyToID("_SpriteColor");

		SpriteActive = true;
		SpriteColor = Color.white;

		// Both start equal, so the first render does not resend the phase set here.
		m_PrevBlurPhase = m_BlurPhase = 0f;
		m_PropertyBlock = new MaterialPropertyBlock();
		m_PropertyBlock.SetFloat(m_MaterialBlurPhaseID, m_BlurPhase);
	}

	protected override void OnWillRenderObject()
	{
		base.OnWillRenderObject();

		if (!Mathf.Approximately(m_PrevBlurPhase, m_BlurPhase))
		{
			m_PrevBlurPhase = m_BlurPhase;
			m_PropertyBlock.SetFloat(m_MaterialBlurPhaseID, m_BlurPhase);
		}

		// An inactive sprite is drawn with a clear colour rather than being disabled.
		m_PropertyBlock.SetColor(m_MaterialSpriteColorID, m_SpriteActive ? m_SpriteColor : Color.clear);

		bool reelChanged = m_Reel.IsNotNULL() && (m_Reel.RectInWCS != m_ReelRect || m_Reel.transform.rotation != m_ReelRotation);
		if (reelChanged)
		{
			m_ReelRect = m_Reel.RectInWCS;
			m_ReelRotation = m_Reel.transform.rotation;
		}

		bool reelGroupChanged = m_ReelGroup.IsNotNULL() && (m_ReelGroup.RectInWCS != m_ReelGroupRect || m_ReelGroup.transform.rotation != m_ReelGroupRotation);
		if (reelGroupChanged)
		{
			m_ReelGroupRect = m_ReelGroup.RectInWCS;
			m_ReelGroupRotation = m_ReelGroup.transform.rotation;
		}

		// UVs are rebuilt only when the reel or group has moved or rotated since the last render.
		if (reelChanged || reelGroupChanged)
			UpdateUVs();

		if (m_MeshRenderer != null)
			m_MeshRenderer.SetPropertyBlock(m_PropertyBlock);
	}

	private void Create(Rect _Rect, UINode _Reel, UINode _ReelGroup, SlotsType _SlotsType, int _Col, int _Row, SlotsAtlasManager _Atlas, UIMaterial _Material)
	{
		m_Reel = _Reel;
		// Without a reel group, the reel itself serves as the group, so uv2 and uv3 hold the same
		// limits.
		m_ReelGroup = _ReelGroup ?? _Reel;
		m_SharedMaterial = _Material as UISpecialMaterial;
		m_Row = _Row;
		m_Col = _Col;

		m_MotionBlur = _Atlas != null ? _Atlas.MotionBlur : null;

		if (m_Reel.IsNotNULL())
		{
			m_ReelRect = m_Reel.RectInWCS;
			m_ReelRotation = m_Reel.transform.rotation;
		}

		if (m_ReelGroup.IsNotNULL())
		{
			m_ReelGroupRect = m_ReelGroup.RectInWCS;
			m_ReelGroupRotation = m_ReelGroup.transform.rotation;
		}

		Create(_Rect, _SlotsType, null, _Atlas);
	}

	private void CreateStars()
	{
		if (m_StarsLabel.IsNotNULL())
			return;

		// The label is inset from the item rect by 16 left and right, 28 top and 12 bottom. Each
		// glyph's style is looked up from its symbol name.
		m_StarsLabel = UIGlyphText.Create(this, "jackpot_label", new RectOffset(16, 16, 28, 12).Remove(RectInLCS), string.Empty, true, TextAnchor.MiddleCenter, _Symbol => {
			string symbolName = UICustomText.GetSymbolName(_Symbol);
			return UIRender.GetStyle("slots_glyph_reel_" + symbolName);
		}, ".1234567890$KMBTQ千萬億万亿", 2F, 1F);
		m_StarsLabel.Alpha = 0F;
		m_StarsLabel.gameObject.SetActive(false);
	}

	protected override void UpdateUVs()
	{
		base.UpdateUVs();

		if (m_MeshFilter != null && m_MeshFilter.sharedMesh != null)
		{
			Vector2 reelGroupLimit = GetRectLimit(m_ReelGroupRect, m_ReelGroupRotation);
			// All four vertices get the same limit pair: uv2 for the reel group, uv3 for the reel,
			// and uv4 the full 0..1 rect.
			m_MeshFilter.sharedMesh.uv2 = new Vector2[] { reelGroupLimit, reelGroupLimit, reelGroupLimit, reelGroupLimit };

			Vector2 reelLimit = GetRectLimit(m_ReelRect, m_ReelRotation);
			m_MeshFilter.sharedMesh.uv3 = new Vector2[] { reelLimit, reelLimit, reelLimit, reelLimit };

			m_MeshFilter.sharedMesh.uv4 = BuildUVs(new Rect(0F, 0F, 1F, 1F));
		}
	}

	protected override void OnItemInfoChanged()
	{
		base.OnItemInfoChanged();

		// Any symbol other than '!' hides the stars label and resets its alpha for the next fade.
		if (ItemSymbol != '!' && m_StarsLabel.IsNotNULL())
		{
			m_StarsLabel.Alpha = 0F;
			m_StarsLabel.gameObject.SetActive(false);
		}
	}

	protected override UIMaterial LoadMaterial()
	{
		// The main and blur textures are bound before the material is returned. A null material is
		// returned as it is.
		if (m_SharedMaterial != null && m_SharedMaterial.Material != null)
		{
			m_SharedMaterial.Material.SetTexture("_MainTex", Texture);
			m_SharedMaterial.Material.SetTexture("_BlurTex", m_MotionBlur);
		}

		return m_SharedMaterial;
	}

	private Vector2 GetRectLimit(Rect _Rect, Quaternion _Rotation)
	{
		// Rotates the half-width points on the top and bottom edges, offsets them by the rect
		// position, and returns their y values. For example, an unrotated rect at (0, 100) with
		// height 50 gives (100, 150).
		Vector3 rectV0f = _Rect.position;
		float rectHR = _Rect.width / 2F;
		float rectH = _Rect.height;
		Vector2 topLimit = _Rotation * new Vector2(rectHR, 0F) + rectV0f;
		Vector2 bottomLimit = _Rotation * new Vector2(rectHR, rectH) + rectV0f;
		return new Vector2(topLimit.y, bottomLimit.y);
	}

	private IEnumerator ShowStarsRoutine(float _Alpha, float _Duration)
	{
		if (m_StarsLabel.IsNULL())
			yield break;

		float source = m_StarsLabel.Alpha;
		float target = Mathf.Clamp01(_Alpha);
		float time = 0F;

		// Alpha moves linearly from its current value to the target over _Duration seconds. The
		// final assignment also covers a zero or negative duration.
		while (time < _Duration)
		{
			yield return null;

			time += Time.deltaTime;
			m_StarsLabel.Alpha = Mathf.Lerp(source, target, time / _Duration);
		}

		m_StarsLabel.Alpha = target;
	}
}
