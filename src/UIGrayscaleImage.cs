/*
 * Image rendered with a grayscale shader whose _Phase float follows the animatable Phase field.
 * Before each render the phase goes into a MaterialPropertyBlock, written only when it changed,
 * and the block is applied to the mesh renderer. LoadMaterial picks one of three grayscale shaders
 * depending on whether clipping is enabled on the attribute's root and on blend mode.
 */
using UnityEngine;

public class UIGrayscaleImage : UIImage
{
	/*============================================================================*/
	public static UIGrayscaleImage Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, float _Phase, bool _AlwaysOnScreen = true)
	{
		UIGrayscaleImage instance = CreateObject<UIGrayscaleImage>(_Group, _ID);
		instance.Create(_Rect, _Style, _Phase, _AlwaysOnScreen);
		return instance;
	}

	/*==============================================================================*/
	[SerializeField]
	[AnimationProperty("Phase")]
	private float m_Phase = 0.0f;

	/*==============================================================================*/
	public float Phase
	{
		get { return m_Phase; }
		set { m_Phase = value; }
	}

	//==============================================================================
	float? m_PrevPhase = null;
	/// <summary>
	/// Null until the first render, so the first frame always writes the phase.
	/// </summary>
	int m_MaterialPhaseID = 0;
	UnityEngine.MaterialPropertyBlock m_PropertyBlock = null;
	//==============================================================================
	protected override void DoAwake()
	{
		base.DoAwake();
		// Shader property ID and block are created once here; OnWillRenderObject relies on both.
		m_MaterialPhaseID = Shader.PropertyToID("_Phase");
		m_PropertyBlock = new MaterialPropertyBlock();
	}

	//==============================================================================
	protected override void OnWillRenderObject()
	{
		base.OnWillRenderObject();

		// Writes the block only when the phase changed beyond Mathf.Approximately, but the block
		// is applied on every render.
		if (!m_PrevPhase.HasValue || !Mathf.Approximately(m_Phase, m_PrevPhase.Value))
		{
			m_PrevPhase = m_Phase;
			m_PropertyBlock.SetFloat(m_MaterialPhaseID, m_Phase);
		}

		if (m_MeshRenderer != null)
		{
			m_MeshRenderer.SetPropertyBlock(m_PropertyBlock);
		}
	}

	/*==============================================================================*/
	private void Create(Rect _Rect, UIStyle _Style, float _Phase, bool _AlwaysOnScreen)
	{
		Create(_Rect, UIStyleStateType.Normal, false, _Style, _AlwaysOnScreen);
		// Phase is set after the base Create so it is not overwritten by base setup.
		m_Phase = _Phase;
	}

	/*============================================================================*/
    protected override UIMaterial LoadMaterial()
    {
		// Material factory builds a new Material from the chosen shader and binds the sprite atlas
		// texture only for a valid sprite; LoadShader is passed as well so the shader can be
		// chosen again.
		var m1  = new UISpecialMaterial(_Material =>
		{
			Material result = new Material(LoadShader(_Material, _Material.ForceBlendMode));
			if (Sprite != null && Sprite.Valid)
				result.SetTexture("_MainTex", Sprite.Atlas.Texture);
			return result;
		}, LoadShader, GetAttributes());
		return m1;
    }

	/*============================================================================*/
	private Shader LoadShader(UIMaterial _Material, bool _ForceBlendMode)
	{
		// Clip variants apply only when the clipping attribute's root has clipping enabled; then
		// UseTexClip follows _ForceBlendMode, true giving GrayscaleClip_NoStencil and false
		// GrayscaleClip, and otherwise plain Grayscale is used.
		UIAttribute attribute = GetAttributes()[UIAttributeClipping.ID];
		if (attribute != null && IsNotNULL(attribute.Root) && attribute.Root.IsEnabledAttribute(UIAttributeClipping.ID))
		{
			_Material.UseTexClip = _ForceBlendMode;
			if (_Material.UseTexClip)
			{
				return Shader.Find("UI/GrayscaleClip_NoStencil");
			}
			else
			{
				return Shader.Find("UI/GrayscaleClip");
			}
		}
		return Shader.Find("UI/Grayscale");
	}
}
