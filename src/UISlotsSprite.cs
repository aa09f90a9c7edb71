/*
 * Draws one slot symbol as a textured quad mesh. The symbol, given as item info or a char, maps to
 * a sprite name. With a shared atlas the sprite comes from that atlas; without one, a full-texture
 * rect is made and the texture is loaded by name and cached. A change of symbol, attribute or
 * opacity, or an atlas rebuild, reloads the sprite, UVs and material. The final color goes into
 * the vertex colors and hides the renderer at zero alpha. Materials come from UIRender and are
 * freed on replacement and destroy.
 */
using System.Collections.Generic;
using UnityEngine;

/*===========================================================================*/
/*===========================================================================*/
public class UISlotsSprite : UINode {
    /*=======================================================================*/
    /* ATTRIBUTES                                                            */
    /*=======================================================================*/
    [SerializeField, HideInInspector] protected MeshFilter m_MeshFilter = null;
    [SerializeField, HideInInspector] protected MeshRenderer m_MeshRenderer = null;
    [SerializeField, ReadOnly] private SlotsType m_SlotsType;
    /// <summary>
    /// Serialized so Initialize can rebuild the item info after a reload.
    /// </summary>
    [SerializeField, ReadOnly] private char m_ItemSymbol;
    
    private SlotsItemInfo m_ItemInfo = null;
    private UIAtlasRect m_Sprite = null;
    private SlotsAtlasManager m_Atlas = null;
    private UIMaterial m_Material = null;
    /// <summary>
    /// Private copy of the allocated material, made only when there is no atlas and destroyed
    /// whenever the material is replaced.
    /// </summary>
    private Material m_MaterialCopy = null;
    
    /// <summary>
    /// Textures by sprite name, created on first use; names that fail to load are not stored, so
    /// they are tried again on the next read.
    /// </summary>
    private Dictionary<string, Texture> m_SpriteCache = null;
    
    /*=======================================================================*/
    /* BUILD                                                                 */
    /*=======================================================================*/
    public static UISlotsSprite Create(UINode _Group, string _ID, Rect _Rect, SlotsType _SlotsType, SlotsItemInfo _ItemInfo, SlotsAtlasManager _Atlas) {
        UISlotsSprite instance = UITools.CreateObject<UISlotsSprite>(_Group, _ID);
        instance.Create(_Rect, _SlotsType, _ItemInfo, _Atlas);
        return instance;
    }
    
    /*=======================================================================*/
    /* PROPERTIES                                                            */
    /*=======================================================================*/
    public SlotsItemInfo ItemInfo {
        get { return m_ItemInfo; }
        set {
            // Only the same reference is ignored; a new info object with the same symbol still
            // reloads everything.
            if (value == m_ItemInfo) {
                return;
            }
            
            m_ItemInfo = value;
            // A null info clears the symbol to '\0'.
            m_ItemSymbol = m_ItemInfo != null ? m_ItemInfo.ItemSymbol : '\0';
            m_Sprite = LoadSprite();
            UpdateUVs();
            UpdateMaterial();
            
            OnItemInfoChanged();
        }
    }

    public char ItemSymbol {
        get { return m_ItemSymbol; }
        set {
            if (value == m_ItemSymbol) {
                return;
            }
            
            m_ItemSymbol = value;
            // Routes through the ItemInfo setter, so sprite, UVs and material all reload.
            ItemInfo = new SlotsItemInfo(m_ItemSymbol);
        }
    }

    protected Texture Texture {
        get {
            // With an atlas, every symbol uses the atlas texture.
            if (m_Atlas != null) {
                return m_Atlas.TextureForMaterial;
            }
            if (m_Sprite != null) {
                string name = m_Sprite.Name;
                if (!string.IsNullOrEmpty(name)) {
                    if (m_SpriteCache == null) {
                        m_SpriteCache = new Dictionary<string, Texture>();
                    }
                    if (!m_SpriteCache.ContainsKey(name)) {
                        Texture texture = ResourceManager.Load<Texture>("Items/" + name, true);
                        if (texture != null) {
                            m_SpriteCache[name] = texture;
                        }
                    }
                    if (m_SpriteCache.ContainsKey(name)) {
                        return m_SpriteCache[name];
                    }
                }
            }
            return null;
        }
    }
    
    /*=======================================================================*/
    /* POLLING                                                               */
    /*=======================================================================*/
    protected override void DoAwake() {
        base.DoAwake();
        
        Thickness = 1;
    }

    protected override void DoDestroy() {
        base.DoDestroy();
        
        // Unsubscribes from the static rebuild event added in Create, which would otherwise keep
        // calling this destroyed node.
        SingleAtlas.textureRebuild -= RebuildTexture;
        
        if (m_MeshFilter != null && m_MeshFilter.sharedMesh != null) {
            // The mesh is created per instance in UpdateMesh, so it is destroyed here.
            DestroyImmediate(m_MeshFilter.sharedMesh);
        }
        
        if (m_Material != null) {
            UIRender.DeallocMaterial(m_Material);
        }

        DestroyMaterialCopy();

        m_Sprite = null;
    }

    private void DestroyMaterialCopy() {
        if (m_MaterialCopy != null) {
            DestroyImmediate(m_MaterialCopy);
            m_MaterialCopy = null;
        }
    }

    /// <summary>
    /// Unity calls this before each camera renders the object, so material state is applied per
    /// draw.
    /// </summary>
    protected virtual void OnWillRenderObject() {
        if (m_Material != null) {
            m_Material.Apply();
        }
    }
    
    /*=======================================================================*/
    /* FUNCTIONS                                                             */
    /*=======================================================================*/
    public void Initialize(SlotsAtlasManager _Atlas) {
        m_Atlas = _Atlas;

        // Finds the renderer components after a load and adds any that are missing.
        m_MeshFilter = GetComponent<MeshFilter>();
        if (m_MeshFilter == null) {
            m_MeshFilter = gameObject.AddComponent<MeshFilter>();
        }
        m_MeshRenderer = GetComponent<MeshRenderer>();
        if (m_MeshRenderer == null) {
            m_MeshRenderer = gameObject.AddComponent<MeshRenderer>();
        }
        
        // Rebuilds the item info from the serialized symbol.
        m_ItemInfo = new SlotsItemInfo(m_ItemSymbol);
        m_Sprite = LoadSprite();

        UpdateMesh();
        UpdateUVs();
        UpdateMaterial();
    }

    public override void UpdateColor(Color _ColorParent) {
        base.UpdateColor(_ColorParent);
        
        Color color = GetColorFinal();

        if (m_MeshFilter != null) {
            Mesh mesh = m_MeshFilter.sharedMesh;
            if (mesh == null) {
                // Builds the mesh first if it is missing, so the vertex colors have somewhere to
                // go.
                UpdateMesh();
                mesh = m_MeshFilter.sharedMesh;
            }
            Color[] colors = mesh.colors;
            for (int i = 0; i < colors.Length; ++i) {
                colors[i] = color;
            }
            mesh.colors = colors;
            m_MeshFilter.sharedMesh = mesh;
        }

        UISimpleMaterial simple = m_Material as UISimpleMaterial;
        if (simple != null && m_Sprite != null) {
            // A sprite counts as opaque only if it is RGB24 and fully visible; the material is
            // reloaded whenever the current shader type disagrees with that.
            bool opaque = m_Sprite.Format == TextureFormat.RGB24 && Mathf.Approximately(1f, color.a);
            if (simple.ShaderType == UIShaderType.Opaque && !opaque) {
                UpdateMaterial();
            }
            else if (simple.ShaderType == UIShaderType.Blend && opaque) {
                UpdateMaterial();
            }
        }

        if (m_MeshRenderer != null) {
            // Stops drawing at effectively zero alpha.
            m_MeshRenderer.enabled = color.a > float.Epsilon;
        }
    }

    public override void AttachAttribute(int _TypeID, UIAttribute _Attribute) {
        base.AttachAttribute(_TypeID, _Attribute);

        // Reloads the material because LoadMaterial passes the current attributes into it.
        UpdateMaterial();
    }
    
    /*=======================================================================*/
    /* BUILD                                                                 */
    /*=======================================================================*/
    protected void Create(Rect _Rect, SlotsType _SlotsType, SlotsItemInfo _ItemInfo, SlotsAtlasManager _Atlas) {
        Create(_Rect);

        m_SlotsType = _SlotsType;
        m_ItemInfo = _ItemInfo;
        m_Atlas = _Atlas;

        m_MeshFilter = gameObject.AddComponent<MeshFilter>();
        m_MeshRenderer = gameObject.AddComponent<MeshRenderer>();
        m_Sprite = LoadSprite();
        
        m_Sprite = LoadSprite();

        UpdateMesh();
        UpdateUVs();
        UpdateMaterial();
        UpdateUVs();

        // Static atlas rebuild event; the handler is removed in DoDestroy.
        SingleAtlas.textureRebuild += RebuildTexture;
    }

    private void RebuildTexture() {
        // Sprite UVs can change when the atlas texture is rebuilt, so everything is reloaded.
        m_Sprite = LoadSprite();
        UpdateMesh();
        UpdateMaterial();
        UpdateUVs();
    }
    
    private void UpdateMesh() {
        if (m_MeshFilter == null) {
            return;
        }
        if (m_MeshFilter.sharedMesh == null) {
            m_MeshFilter.sharedMesh = new Mesh();
        }

        float width = RectInLCS.width;
        float height = RectInLCS.height;

        Vector3[] vertices = new Vector3[4];
        // Corners go top-left, top-right, bottom-left, bottom-right from the origin, and the
        // triangles (0,1,2) and (1,3,2) cover the quad.
        vertices[0] = new Vector3(0f, height);
        vertices[1] = new Vector3(width, height);
        vertices[2] = new Vector3(0f, 0f);
        vertices[3] = new Vector3(width, 0f);
        m_MeshFilter.sharedMesh.vertices = vertices;

        Color color = GetColorFinal();
        m_MeshFilter.sharedMesh.colors = new Color[] { color, color, color, color };

        m_MeshFilter.sharedMesh.triangles = new[] { 0, 1, 2, 1, 3, 2 };
        
        m_MeshFilter.sharedMesh.bounds = new Bounds(RectInLCS.center, RectInLCS.size);
    }
    
    private void UpdateMaterial() {
        if (m_MeshRenderer == null) {
            return;
        }

        // Frees the old material before allocating a new one, so each sprite holds one allocation.
        if (m_Material != null) {
            UIRender.DeallocMaterial(m_Material);
        }

        DestroyMaterialCopy();

        m_Material = LoadMaterial();
        if (m_Material != null && m_Material.Material != null) {
            // With an atlas the shared material is used directly; without one each sprite renders
            // with its own copy.
            m_MaterialCopy = m_Atlas != null ? null : new Material(m_Material.Material);
            m_MeshRenderer.sharedMaterial = m_Atlas != null ? m_Material.Material : m_MaterialCopy;
        }
        else {
            m_MeshRenderer.sharedMaterial = null;
        }
    }

    protected virtual void UpdateUVs() {
        if (m_MeshFilter != null && m_MeshFilter.sharedMesh != null) {
            // With no sprite, a zero rect collapses every UV to (0,0).
            m_MeshFilter.sharedMesh.uv = BuildUVs(m_Sprite != null ? m_Sprite.UVs : Rect.zero);
        }
    }

    protected Vector2[] BuildUVs(Rect _UVs) {
        // Unit corners are scaled into the sprite's UV rect; e.g. rect (0.5, 0.25, 0.25, 0.25)
        // maps (1,1) to (0.75, 0.5).
        Vector2[] res = new Vector2[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
        for (int i = 0; i < res.Length; ++i) {
            res[i] = new Vector2(res[i].x * _UVs.width + _UVs.x, res[i].y * _UVs.height + _UVs.y);
        }
        return res;
    }

    private UIAtlasRect LoadSprite() {
        if (m_ItemInfo == null) {
            // Rebuilds missing item info from the stored symbol so a style name can always be
            // asked for.
            m_ItemInfo = new SlotsItemInfo(m_ItemSymbol);
        }
        string name = SlotsUtils.GetItemStyleName(m_SlotsType, m_ItemInfo);

        if (m_Atlas != null) {
            return m_Atlas.GetSprite(name);
        }
        else {
            // Without an atlas, the rect covers the whole texture and is marked loaded as ARGB32;
            // the Texture property loads the texture itself by this name.
            UIAtlasRect atlas = new UIAtlasRect(name, UIScaleMode.ScaleToFill);
            atlas.UVs = new Rect(0f, 0f, 1f, 1f);
            atlas.Format = TextureFormat.ARGB32;
            atlas.Loaded = true;

            return atlas;    
        }
    }

    protected virtual UIMaterial LoadMaterial() {
        // Always uses the Blend shader with the current texture and attributes; the allocation is
        // freed in UpdateMaterial or DoDestroy.
        UIMaterial atlasMaterial = new UISimpleMaterial(UIShaderType.Blend, Texture, GetAttributes());
        return UIRender.AllocMaterial(atlasMaterial);
    }

    /// <summary>
    /// Hook for subclasses, run after the ItemInfo setter has reloaded the sprite, UVs and
    /// material.
    /// </summary>
    protected virtual void OnItemInfoChanged() {
    }
}
