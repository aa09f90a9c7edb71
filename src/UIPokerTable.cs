/*
 * Draws a poker table mesh that is stretched to fill this node's rect, and textures that mesh with
 * an atlas sprite chosen by the node's style. Create loads the mesh prefab and parents it under
 * this node. It places and scales the mesh from its bounds, wraps every renderer material in a
 * UIMaterial descriptor, and registers OnSpriteUpdate with AtlasManager for the Normal style
 * state's image. When the atlas delivers a sprite, OnSpriteUpdate stores it and writes its UV rect
 * and atlas texture into the renderer's materials. The private Sprite, SpriteEnabled and
 * SpriteOnScreen properties keep the sprite's reference counters matched to this node's state.
 * DoDestroy releases those counters, the callback and the descriptors.
 */
using System;
using UnityEngine;

public class UIPokerTable : UINode
{
    /// <summary>
    /// If this asset fails to load, Create returns early and leaves m_MeshRenderer and
    /// m_MaterialDescrs null, so LateUpdate, OnSpriteUpdate and DoDestroy then skip their material
    /// work.
    /// </summary>
    const string MESH_FILE_NAME = "Meshes/Garbetia_Table"; // Resources folder

    [SerializeField]
    UIStyle m_Style;

    [SerializeField]
    Renderer m_MeshRenderer;
    
    /// <summary>
    /// Holds one descriptor per renderer material slot, at the same index; allocated in Create and
    /// freed in DoDestroy.
    /// </summary>
    UIMaterial[] m_MaterialDescrs;

    [SerializeField]
    UIAtlasRect m_Sprite;
    /// <summary>
    /// These two flags record whether this node currently holds an increment on the sprite's
    /// EnabledCounter and OnScreenCounter, so the Sprite setter can move those increments when the
    /// sprite changes.
    /// </summary>
    bool m_SpriteEnabled;
    bool m_SpriteOnScreen;

    public static UIPokerTable Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style)
    {
        var table = UITools.CreateObject<UIPokerTable>(_Group, _ID);
        table.Create(_Rect, _Style);
        return table;
    }

    /// <summary>
    /// The setter only acts on a real change, so repeated enables never count twice; with no sprite
    /// it only records the flag, and the Sprite setter adds the increment once a sprite arrives.
    /// </summary>
    bool SpriteEnabled
    {
        get { return m_SpriteEnabled; }
        set
        {
            if (m_SpriteEnabled == value)
                return;

            if (Sprite != null)
            {
                if (value)
                    Sprite.EnabledCounter++;
                else
                    Sprite.EnabledCounter--;
            }

            m_SpriteEnabled = value;
        }
    }

    bool SpriteOnScreen
    {
        get { return m_SpriteOnScreen; }
        set
        {
            if (m_SpriteOnScreen == value)
                return;

            if (Sprite != null)
            {
                if (value)
                    Sprite.OnScreenCounter++;
                else
                    Sprite.OnScreenCounter--;
            }

            m_SpriteOnScreen = value;
        }
    }

    /// <summary>
    /// Swapping sprites releases every counter held on the old one and takes the same counters on
    /// the new one; for example, an enabled, on-screen node going from sprite A to B drops A's
    /// LinkCounter, EnabledCounter and OnScreenCounter by one each and raises B's by one each, and
    /// moves the OnValidChanged subscription with them.
    /// </summary>
    UIAtlasRect Sprite
    {
        get { return m_Sprite; }
        set
        {
            if (m_Sprite == value)
                return;

            if (m_Sprite != null)
            {
                m_Sprite.OnValidChanged -= OnSpriteUpdate;
                m_Sprite.LinkCounter--;
                if (SpriteEnabled)
                    m_Sprite.EnabledCounter--;
                if (SpriteOnScreen)
                    m_Sprite.OnScreenCounter--;
            }

            m_Sprite = value;

            if (value != null)
            {
                value.OnValidChanged += OnSpriteUpdate;
                value.LinkCounter++;
                if (SpriteEnabled)
                    value.EnabledCounter++;
                if (SpriteOnScreen)
                    value.OnScreenCounter++;
            }
        }
    }

    protected override void DoAwake()
    {
        base.DoAwake();

        Thickness = 1;
    }

    protected override void DoEnable()
    {
        base.DoEnable();

        SpriteEnabled = true;
    }

    protected override void DoDisable()
    {
        base.DoDisable();

        SpriteEnabled = false;
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        // Assigning null goes through the setter, so the counters and the OnValidChanged
        // subscription are released before the materials are freed.
        Sprite = null;

        // Removes the callback that Create registered with AtlasManager.
        AtlasManager.instance.Unregister(OnSpriteUpdate);
        if (m_MaterialDescrs != null)
        {
            foreach (var descr in m_MaterialDescrs)
            {
                if (descr != null)
                    UIRender.DeallocMaterial(descr);
            }
        }
        m_MaterialDescrs = null;
    }
    
    void Create(Rect _Rect, UIStyle _Style)
    {
        base.Create(_Rect);

        m_Style = _Style;

        var asset = ResourceManager.Load(MESH_FILE_NAME, typeof(GameObject));
        if (asset == null)
        {
            Print.LogError("Cant load table model: " + MESH_FILE_NAME);
            return;
        }

        var meshObject = (GameObject) Instantiate(asset);
        meshObject.gameObject.layer = gameObject.layer;
        meshObject.transform.parent = transform;
        meshObject.transform.localPosition = Vector3.zero;
        meshObject.transform.localRotation = Quaternion.identity;
        
        var meshFilter = meshObject.GetComponent<MeshFilter>();
        var mesh = meshFilter.mesh;

        // Sets X and Y to the rect center minus the mesh's bounds center, taken in unscaled mesh
        // units.
        meshObject.transform.localPosition = meshObject.transform.localPosition.SetXY(RectInLCS.center.ToVector3(0f) - mesh.bounds.center);
        // Scales the mesh bounds to the rect and flips Y with the negative factor; for example, a
        // 400x200 rect over 4x2 bounds gives a scale of (100, -100).
        meshObject.transform.localScale = meshObject.transform.localScale.SetXY(new Vector3(RectInLCS.width / mesh.bounds.size.x, -RectInLCS.height / mesh.bounds.size.y, 1f));


        m_MeshRenderer = meshObject.GetComponent<Renderer>();

        m_MaterialDescrs = new UIMaterial[m_MeshRenderer.materials.Length];
        for (var i = 0; i < m_MeshRenderer.materials.Length; ++i)
        {
            var material = m_MeshRenderer.materials[i];
            // Captured per slot so the shader selector below returns UI/Opaque only when the
            // source shader was UI/Opaque and blending is not forced, and UI/Blend otherwise.
            var isOpaque = material.shader.name == "UI/Opaque";

            m_MaterialDescrs[i] = UIRender.AllocMaterial(new UISpecialMaterial(_Material => material,
                                                                               (_Material, _ForceBlendMode) => Shader.Find("UI/" + ((_ForceBlendMode || !isOpaque) ? "Blend" : "Opaque")),
                                                                               GetAttributes(),
                                                                               true));
            m_MeshRenderer.materials[i] = m_MaterialDescrs[i].Material;
        }

        // Only the Normal style state is read, and registration happens only when it names an
        // image or carries a sprite request; otherwise no sprite ever arrives, and the flags set
        // below change only local state.
        if (m_Style != null && m_Style != UIStyle.none)
        {
            var styleState = m_Style.GetStyleState(UIStyleStateType.Normal);
            var imageName = styleState.ImageName;
            var spriteRequest = styleState.SpriteRequest;
            var scaleMode = styleState.ScaleMode;
            if (!String.IsNullOrEmpty(imageName) || spriteRequest != null)
                AtlasManager.instance.Register(imageName, scaleMode, spriteRequest, OnSpriteUpdate, false, GetSuffix());
        }

        // Applies every descriptor once during creation, before the first frame's LateUpdate.
        LateUpdate();

        // If the atlas has already delivered a sprite, these assignments raise its counters now;
        // otherwise the Sprite setter adds them when the sprite arrives.
        SpriteEnabled = true;
        SpriteOnScreen = true;
    }

    /// <summary>
    /// The sprite is stored even when it is null or invalid, so counter tracking follows the atlas;
    /// the UV rect and texture are written only for a valid sprite when a mesh renderer exists.
    /// </summary>
    void OnSpriteUpdate(UIAtlasRect _Sprite)
    {
        Sprite = _Sprite;

        if (Sprite != null && Sprite.Valid && m_Style != null && m_MeshRenderer != null)
        {
            // The UV rect depends on the style's Overflow setting and is passed to the shader as a
            // Vector4 in _MainTex_Mat.
            var rect = _Sprite.GetUV(m_Style.Overflow);

            foreach (var material in m_MeshRenderer.sharedMaterials)
            {
                if(material != null)
                {
                    material.SetVector("_MainTex_Mat",ExtensionRect.ToVector4(rect));
                    material.SetTexture("_MainTex", _Sprite.Atlas.Texture);
                }
            }
        }
    }

    /// <summary>
    /// Unity calls this every frame, and it reapplies each descriptor.
    /// </summary>
    void LateUpdate()
    {
        if (m_MaterialDescrs != null)
            foreach (var descr in m_MaterialDescrs)
                descr.Apply();
    }
    
    /// <summary>
    /// Uses the node's ForceSuffix attribute if it has one, else UISuffix.None; the result is
    /// passed to the atlas registration.
    /// </summary>
    UISuffix GetSuffix()
    {
        var forceSuffixAttribute = GetAttribute(UIAttributeForceSuffix.ID) as UIAttributeForceSuffix;
        return forceSuffixAttribute != null ? forceSuffixAttribute.Suffix : UISuffix.None;
    }
}
