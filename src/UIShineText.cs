/*
 * Renders text into its own RenderTexture through a UIRender layout and shows that texture as an
 * image with the "UI/Shine" shader, so the shine sweeps over the text's pixels. Create builds the
 * texture, the blank base image, the text, then registers the layout and the text group and
 * renders once. Changing Text re-renders the layout into the texture. Shine drives the private
 * Phase through Coroutines.Update, and Phase writes to the material using the property ID cached
 * in DoAwake. DoDestroy unregisters everything and frees the texture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIShineText : UIImage
{
    private int m_PhaseID;

    private int m_LayoutID;

    private float m_Phase;

    private float m_Angle;

    private float m_Size;

    private RenderTexture m_Texture;

    private UIText m_Text;


    #region Create

    public static UIShineText Create(UINode _Group, string _ID, Rect _Rect, string _Text, UIStyle _Style, float _Angle,  Single _Size, Boolean _Centered = false)
    {
        UIShineText shine_text = UITools.CreateObject<UIShineText>(_Group, _ID);
        shine_text.Create(_Rect, _Text, _Style, _Angle, _Size, _Centered);
        return shine_text;
    }

    #endregion
    #region Interface

    public string Text
    {
        // Returns an empty string when there is no text object.
        get { return m_Text.IsNotNULL() ? m_Text.Text : string.Empty; }
        set
        {
            if (m_Text.IsNULL() || value == m_Text.Text)
                return;
            m_Text.Text = value;
            // The texture does not follow text changes by itself; re-rendering the layout redraws
            // it.
            UIRender.RenderLayout(m_LayoutID, false);
        }
    }

    #endregion
    #region Implementation

    private float Phase
    {
        get { return m_Phase; }
        set
        {
            Single phase = Mathf.Clamp01(value);

            // Unlike UIShineImage, an unchanged phase skips the material write.
            if (Mathf.Approximately(phase, m_Phase))
                return;

            m_Phase = phase;

            ProcessPhase();
        }
    }

    private float Scale
    {
        get
        {
            // Same fold as UIShineImage: an angle of 60 gives n=1 (odd), local_angle 15, scale
            // ≈1.366.
            int n = Mathf.FloorToInt(m_Angle / 45.0f);
            float local_angle = ((n % 2 == 0) ? (45.0f - m_Angle % 45.0f) : (m_Angle % 45.0f));
            return Mathf.Sqrt(2.0f) * Mathf.Cos(local_angle * Mathf.Deg2Rad);
        }
    }

    private Texture ShineMask
    {
        get { return ResourceManager.Load<Texture>("Masks/shine_mask", true); }
    }
    
    /// <summary>
    /// The image shows the render texture instead of a sprite atlas.
    /// </summary>
    protected override Texture Texture
    {
        get { return m_Texture; }
    }

    // awake callback
    override protected void DoAwake()
    {
        base.DoAwake();
        m_PhaseID = Shader.PropertyToID("_Phase");
    }

    // destroy callback
    protected override void DoDestroy()
    {
        base.DoDestroy();
        // The text group is removed before the layout that was registered with m_Texture, and the
        // texture is released only after both are gone.
        UIRender.UnregisterGroup(m_Text, m_LayoutID);
        UIRender.UnregisterLayout(m_LayoutID);
        if (m_Text.IsNotNULL())
            m_Text.Remove(-1.0f);
        if (m_Texture != null)
        {
            m_Texture.Release();
            Destroy(m_Texture);
        }
    }

    // shine
    public void Shine(float _Delay, float _Duration)
    {
        StopAllCoroutines();
        // Unity cannot start a coroutine on an inactive object, so the shine is skipped then,
        // though earlier coroutines are still stopped.
        if (gameObject.activeInHierarchy)
            StartCoroutine(Coroutines.Update(null, (float _Time) => { Phase = _Time; }, null, _Duration, _Delay));
    }

    // initialize
    private void Create(Rect _Rect, string _Text, UIStyle _Style, float _Angle, Single _Size, Boolean _Centered)
    {
        m_Angle = _Angle;
        m_Size = _Size;
        // The texture must exist before anything calls GetPixelRect or GetSpriteSize, which read
        // its size.
        CreateTexture(_Rect.size);
        UIStyle style = new UIStyle(UIRender.GetStyle("blank_image"));
        // Centered mode places a zero-size rect at the center and sets the local rect around it.
        // For example, (10,20,100,40) becomes a position of (60,40) with a local rect of
        // (-50,-20,100,40).
        Rect rect = _Centered ? new Rect(_Rect.center, Vector2.zero) : _Rect;
        Create(rect, UIStyleStateType.Normal, false, style, true, false);
        RectInLCS = _Centered ? new Rect(-_Rect.size / 2.0f, _Rect.size) : new Rect(Vector2.zero, _Rect.size);
        CreateText(_Rect.size, _Text, _Style);
        m_LayoutID = UIRender.RegisterLayout(m_Texture);
        UIRender.RegisterGroup(m_Text, m_Text.RectInLCS, UIPriority.Normal, m_LayoutID);
        UIRender.RenderLayout(m_LayoutID, false);
    }

    // create texture
    private void CreateTexture(Vector2 _Size)
    {
        // Fractional sizes are floored; 100.7 becomes 100 pixels.
        int width = Mathf.FloorToInt(_Size.x);
        int height = Mathf.FloorToInt(_Size.y);
        m_Texture  = new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32);
    }

    // create text
    private void CreateText(Vector2 _Size, string _Text, UIStyle _Style)
    {
        // The text has no parent group and reaches the screen only through the layout rendered
        // into m_Texture.
        m_Text = UIText.Create(null, "text", new Rect(0.0f, 0.0f, _Size.x, _Size.y), _Text, _Style, false, null);
    }

    // create mesh
    protected override void BuildMesh()
    {
        base.BuildMesh();
        if (m_MeshFilter != null && m_MeshFilter.sharedMesh != null)
        {
            // The texture spans the whole quad with UVs 0..1 (see GetUV), so the mesh's own UVs
            // serve as shine coordinates.
            m_MeshFilter.sharedMesh.uv3 = m_MeshFilter.sharedMesh.uv;
        }
    }

    // process phase
    private void ProcessPhase()
    {
        if (m_MaterialDescr != null && m_MaterialDescr.Material != null)
        {
            m_MaterialDescr.Material.SetFloat(m_PhaseID, m_Phase);
        }
    }

    // texture size
    protected override Rect GetPixelRect()
    {
        return new Rect(0.0f, 0.0f, m_Texture.width, m_Texture.height);
    }

    // texture uv
    protected override Rect GetUV()
    {
        return new Rect(0.0f, 0.0f, 1.0f, 1.0f);
    }

    // sprite size
    protected override UISize GetSpriteSize(UIStyle _Style, UIStyleStateType _State, UISuffix _Suffix)
    {
        return new UISize(m_Texture.width, m_Texture.height);
    }

    // load material
    protected override UIMaterial LoadMaterial()
    {
        return new UISpecialMaterial(
            (UIMaterial _Material) =>
            {
                Shader shader = LoadShader(_Material, false);
                Material material = new Material(shader);
                material.SetTexture("_MainTex", m_Texture);
                material.SetTexture("_MaskTex", ShineMask);
                material.SetFloat("_Size", m_Size);
                material.SetFloat("_Scale", Scale);
				material.SetFloat("_AngleSin", Mathf.Sin(m_Angle * Mathf.Deg2Rad));
                material.SetFloat("_AngleCos", Mathf.Cos(m_Angle * Mathf.Deg2Rad));
                return material;
            }, LoadShader, GetAttributes(), true);
    }

    // load shader
    private Shader LoadShader(UIMaterial _Material, Boolean _ForceBlend)
    {
        return Shader.Find("UI/Shine");
    }

    #endregion
}
