/*
 * Draws a sprite with the "UI/Shine" shader, where a shine band sweeps across it as a phase moves
 * from 0 to 1. The static Create builds the object through UITools, and the private Create stores
 * the colors, size and angle before the base image is created, so the material factory in
 * LoadMaterial can copy them. Property setters write changes straight into the live material when
 * one exists. Update forwards edits of the serialized, animatable phase. Shine ramps the phase in
 * a coroutine, and disabling the image stops that coroutine and resets the phase to 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIShineImage : UIImage
{
    /// <summary>
    /// Serialized, animatable phase; Update compares it with m_CachedPhase, the value last sent to
    /// the material, and forwards any difference through Phase.
    /// </summary>
    [SerializeField]
    [AnimationProperty("Phase")]
    private float m_Phase;

    private float m_CachedPhase;

    private Color m_SpriteColor;

    private Color m_ShineColor;

    private float m_Size;

    private float m_Angle;

    #region Create

    public static UIShineImage Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, float _Angle = 0.0f, Boolean _AlwaysOnScreen = true, Boolean _SkinnedMesh = false)
    {
        // Defaults are a white sprite color, a white shine color and a size of 0.75.
        return Create(_Group, _ID, _Rect, _Style, Color.white, Color.white, 0.75f, _Angle, _AlwaysOnScreen, _SkinnedMesh);
    }

    public static UIShineImage Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, Color _SpriteColor, Color _ShineColor, Single _Size, Single _Angle, Boolean _AlwaysOnScreen = true, Boolean _SkinnedMesh = false)
    {
        UIShineImage shine_image = UITools.CreateObject<UIShineImage>(_Group, _ID);
        shine_image.Create(_Rect, _Style, _SpriteColor, _ShineColor, _Size, _Angle, _AlwaysOnScreen, _SkinnedMesh);
        return shine_image;
    }

    #endregion

    #region Interface

    public float Phase
    {
        get { return m_CachedPhase; }
        set
        {
            // Both fields get the clamped value, so Update sees no difference afterwards. There is
            // no equality check, so the same value is sent to the material again.
            Single phase = Mathf.Clamp01(value);
            m_Phase = phase;
            m_CachedPhase = phase;
            if (m_MaterialDescr != null && m_MaterialDescr.Material != null)
            {
                m_MaterialDescr.Material.SetFloat("_Phase", m_CachedPhase);
            }
        }
    }

    public Color SpriteColor
    {
        get { return m_SpriteColor; }
        set
        {
            // Equal values return early. Before a material exists the value is only stored, and
            // LoadMaterial copies it later.
            if (value == m_SpriteColor)
                return;
            m_SpriteColor = value;
            if (m_MaterialDescr != null && m_MaterialDescr.Material != null)
            {
                m_MaterialDescr.Material.SetColor("_SpriteColor", m_SpriteColor);
            }
        }
    }

    public Color ShineColor
    {
        get { return m_ShineColor; }
        set
        {
            if (value == m_ShineColor)
                return;
            m_ShineColor = value;
            if (m_MaterialDescr != null && m_MaterialDescr.Material != null)
            {
                m_MaterialDescr.Material.SetColor("_ShineColor", m_ShineColor);
            }
        }
    }

    public float Size
    {
        get { return m_Size; }
        set
        {
            if (Mathf.Approximately(value, m_Size))
                return;
            m_Size = value;
            if (m_MaterialDescr != null && m_MaterialDescr.Material != null)
            {
                m_MaterialDescr.Material.SetFloat("_Size", m_Size);
            }
        }
    }

    public float Angle
    {
        get { return m_Angle; }
        set
        {
            if (Mathf.Approximately(value, m_Angle))
                return;
            m_Angle = value;
            if (m_MaterialDescr != null && m_MaterialDescr.Material != null)
            {
                // The shader gets the sine and cosine rather than the angle itself. _Scale also
                // depends on the angle, so it is refreshed here; for example, 90 degrees gives sin
                // 1 and cos 0.
                m_MaterialDescr.Material.SetFloat("_AngleSin", Mathf.Sin(m_Angle * Mathf.Deg2Rad));
                m_MaterialDescr.Material.SetFloat("_AngleCos", Mathf.Cos(m_Angle * Mathf.Deg2Rad));
                m_MaterialDescr.Material.SetFloat("_Scale", Scale);
            }
        }
    }

    #endregion

    #region Implementation

    private float Scale
    {
        get
        {
            // For angles of zero or more this equals cos+sin of the angle folded into 0..90
            // degrees. At 30 degrees, n=0 is even, so local_angle is 15 and the result is
            // 1.414*0.966≈1.366. It is 1 at multiples of 90 and √2 at odd multiples of 45.
            int n = Mathf.FloorToInt(m_Angle / 45.0f);
            float local_angle = ((n % 2 == 0) ? (45.0f - m_Angle % 45.0f) : (m_Angle % 45.0f));
            return Mathf.Sqrt(2.0f) * Mathf.Cos(local_angle * Mathf.Deg2Rad);
        }
    }

    private Texture ShineMask
    {
        get { return ResourceManager.Load<Texture>("Masks/shine_mask", true); }
    }

    // disable callback
    protected override void DoDisable()
    {
        base.DoDisable();
        // Stops a running shine so it stops writing the phase, then puts the shine back at its
        // start.
        StopAllCoroutines();
        Phase = 0.0f;
    }

    private void Update()
    {
        if (!Mathf.Approximately(m_Phase, m_CachedPhase))
        {
            Phase = m_Phase;
        }
    }

    // shine
    public void Shine(float _Duration)
    {
        // Starting again cancels any shine already running, along with every other coroutine on
        // this component.
        StopAllCoroutines();
        StartCoroutine(ShineRoutine(_Duration));
    }

    // initialize
    private void Create(Rect _Rect, UIStyle _Style, Color _SpriteColor, Color _ShineColor, float _Size, float _Angle, Boolean _AlwaysOnScreen, Boolean _SkinnedMesh)
    {
        // Stored first so the values are in place whenever the material factory in LoadMaterial
        // runs.
        m_SpriteColor = _SpriteColor;
        m_ShineColor = _ShineColor;
        m_Size = _Size;
        m_Angle = _Angle;
        Create(_Rect, UIStyleStateType.Normal, false, _Style, _AlwaysOnScreen, _SkinnedMesh);
    }

    private IEnumerator ShineRoutine(float _Duration)
    {
        float time = 0.0f;
        // With a duration of 1 at 60 frames per second, the phase goes 0, ~0.017, … and stays
        // below 1. It then returns to 0. A zero or negative duration skips the loop.
        while (time < _Duration)
        {
            Phase = time / _Duration;
            time += Time.deltaTime;
            yield return null;
        }
        Phase = 0.0f;
    }

    // load shader
    private Shader LoadShader(UIMaterial _Material, Boolean _Force)
    {
        // Both parameters are ignored; the same shader is returned every time.
        return Shader.Find("UI/Shine");
    }

    // rendering
    protected override void OnWillRenderObject()
    {
        base.OnWillRenderObject();
        if (this.IsNotNULL() && m_MaterialDescr != null && m_MaterialDescr.Material != null)
        {
            // The sprite's sub-rectangle of the atlas is sent before every render, so it follows
            // the current sprite.
            Vector4 rect = new Vector4(Sprite.UVs.x, Sprite.UVs.y, Sprite.UVs.width, Sprite.UVs.height);
            m_MaterialDescr.Material.SetVector("_Rect", rect);
        }
    }

    // create mesh
    protected override void BuildMesh()
    {
        base.BuildMesh();
        if (m_MeshFilter == null || Sprite == null || !Sprite.Valid)
            return;
        RectOffset border = ImageStyle.Border;
        // Normalized positions of the nine-slice grid lines. For example, a width of 100 with left
        // and right borders of 10 gives {0, 0.1, 0.9, 1}. Rows run from the top because py uses
        // the top border first.
        Single[] px = { 0, border.left / m_Bounding.width, (m_Bounding.width - border.right) / m_Bounding.width, 1 };
        Single[] py = { 0, border.top / m_Bounding.height, (m_Bounding.height - border.bottom) / m_Bounding.height, 1 };
        List<Vector2> uvs3 = new List<Vector2>();
        for (int y = 0; y < 4; ++y)
        {
            // Repeated positions, as from a zero border, are skipped. This gives 4 UVs with no
            // borders and 16 with all four borders, a count that must equal the mesh's vertex
            // count for Unity to accept uv3.
            if (y == 0 || py[y] > py[y - 1])
            {
                for (int x = 0; x < 4; ++x)
                {
                    if (x == 0 || px[x] > px[x - 1])
                    {
                        uvs3.Add(new Vector2(px[x], py[y]));
                    }
                }
            }
        }
        m_MeshFilter.sharedMesh.uv3 = uvs3.ToArray();
    }

    // load material
    protected override UIMaterial LoadMaterial()
    {
        // Material creation is deferred to this factory. Textures are set only for a valid sprite,
        // and all stored shine values are copied so setter calls made earlier are not lost.
        return new UISpecialMaterial(
            (UIMaterial _Material) =>
            {
                Shader shader = LoadShader(_Material, _Material.ForceBlendMode);
                Material material = new Material(shader);
                if (Sprite != null && Sprite.Valid)
                {
                    material.SetTexture("_MainTex", Sprite.Atlas.Texture);
                    material.SetTexture("_MaskTex", ShineMask);
                }
                material.SetFloat("_Size", m_Size);
                material.SetColor("_SpriteColor", m_SpriteColor);
                material.SetColor("_ShineColor", m_ShineColor);
                material.SetFloat("_AngleSin", Mathf.Sin(m_Angle * Mathf.Deg2Rad));
                material.SetFloat("_AngleCos", Mathf.Cos(m_Angle * Mathf.Deg2Rad));
                material.SetFloat("_Scale", Scale);
                return material;
            }, LoadShader, GetAttributes(), true);
    }

    #endregion
}
