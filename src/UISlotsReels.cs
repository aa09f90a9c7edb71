/*
 * Lays out a row of slot reels inside this node's rectangle and connects them to a shared symbol
 * atlas and material. A subclass calls Create to record the slots type, alignment and scale mode.
 * It then calls CreateReels, which sizes square cells from the rectangle and spawns one reel per
 * column. Finally Initialize rescales the cell size against a parent group, restacks the reels,
 * builds the atlas and hands each reel its data. m_ItemSize is the shared state: CreateReels
 * derives it, Initialize scales it, and StackReels and the atlas read it; the atlas is removed
 * when the node is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/*===========================================================================*/
/*===========================================================================*/
public class UISlotsReels : UINode, IEnumerable {
    /*=======================================================================*/
    /* ATTRIBUTES                                                            */
    /*=======================================================================*/
    [SerializeField] private VerticalAlignment m_ReelsAlignment;
    /// <summary>
    /// Picks how Initialize rescales cells against the group: FILL takes the larger axis ratio, FIT
    /// the smaller, and any other value leaves the cell size unchanged.
    /// </summary>
    [SerializeField] private ReelsScaleMode m_ReelsScaleMode;
    [SerializeField, ReadOnly] private SlotsType m_SlotsType;
    /// <summary>
    /// Side of one square symbol cell in local units, first set by CreateReels and then multiplied
    /// in Initialize.
    /// </summary>
    [SerializeField, HideInInspector] private float m_ItemSize = 0f;
    [SerializeField, HideInInspector] private UISlotsReel[] m_Reels = null;

    /// <summary>
    /// Built in Initialize from the final cell size and the slots type, and removed in DoDestroy.
    /// </summary>
    private SlotsAtlasManager m_Atlas = null;
    
    /*=======================================================================*/
    /* PROPERTIES                                                            */
    /*=======================================================================*/
    public virtual bool IsReady { get { return true; } }
    /// <summary>
    /// Returns 0 before any reels are created, so callers can test it before indexing.
    /// </summary>
    public int Length { get { return m_Reels != null ? m_Reels.Length : 0; } }
    /// <summary>
    /// Throws if the reels array was never created or the index is out of range.
    /// </summary>
    public UISlotsReel this[int _Index] { get { return m_Reels[_Index]; } }
    
    protected UISlotsReel[] Reels { get { return m_Reels; } }
    
    /*=======================================================================*/
    /* POLLING                                                               */
    /*=======================================================================*/
    protected override void DoDestroy() {
        base.DoDestroy();
        
        if (m_Atlas != null) {
            // Releases the atlas this node created in Initialize.
            m_Atlas.Remove();
        }
    }
    
    /*=======================================================================*/
    /* INTERFACE IENUMERABLE                                                 */
    /*=======================================================================*/
    public IEnumerator GetEnumerator() {
        return m_Reels.GetEnumerator();
    }
    
    /*=======================================================================*/
    /* BUILD                                                                 */
    /*=======================================================================*/
    protected void Create(Rect _Rect, SlotsType _SlotsType, VerticalAlignment _ReelsAlignment, ReelsScaleMode _ReelsScaleMode) {
        Create(_Rect);

        OptimizeStrategy = UIOptimizeStrategy.Parallel;
        m_SlotsType = _SlotsType;
        m_ReelsAlignment = _ReelsAlignment;
        m_ReelsScaleMode = _ReelsScaleMode;
    }

    protected void Initialize(UINode _Group, ReelData[] _ReelDatas = null) {
        if (_Group.IsNotNULL()) {
            // Per-axis ratio of group size to own size; e.g. a 800x600 group over a 400x400 block
            // gives (2, 1.5), so FILL doubles the cell and FIT multiplies it by 1.5.
            Vector2 scale = new Vector2(_Group.RectInLCS.width / RectInLCS.width, _Group.RectInLCS.height / RectInLCS.height);
            switch (m_ReelsScaleMode) {
                case ReelsScaleMode.FILL:   m_ItemSize *= Mathf.Max(scale.x, scale.y); break;
                case ReelsScaleMode.FIT:    m_ItemSize *= Mathf.Min(scale.x, scale.y); break;
            }
            // Restacks with the new cell size before centering, because the centering offset below
            // reads the width and height that StackReels sets.
            StackReels();
            _Group.LinkChild(this);
            // Offsets the block so its center sits on the group's center.
            Offset = new Vector2(_Group.RectInLCS.center.x - RectInLCS.width / 2f, _Group.RectInLCS.center.y - RectInLCS.height / 2f);
        }

        // Built after rescaling so the atlas matches the final cell size.
        m_Atlas = SlotsAtlasManager.CreateAtlas(m_ItemSize, m_SlotsType);
        
        UIMaterial material = CreateMaterial(m_Atlas);
        
        int counter = 0;
        foreach (UISlotsReel reel in m_Reels) {
            if (reel.IsNULL()) {
                continue;
            }
            // Data is cycled over the non-null reels only; with three entries and five reels they
            // get entries 0,1,2,0,1, and with no entries each reel gets a default ReelData for the
            // slots type.
            ReelData data = _ReelDatas != null && _ReelDatas.Length > 0 ? _ReelDatas[counter++ % _ReelDatas.Length] : new ReelData(m_SlotsType);
            reel.Initialize(data, m_ItemSize, m_Atlas, material);
        }
    }

    protected void CreateReels(float _SpinDelay, int _SpinOffset, int[] _ReelsSize, ReelData[] _ReelsData, bool _AutoReposition = false, bool _ReelsGrouped = true, string[] _ReelsFXGuids = null) {
        if (_ReelsSize == null) {
            return;
        }
        
        // Cell size is the smaller of the column width and the height that fits the tallest reel;
        // e.g. a 500x300 rect with sizes {3,3,5} gives 166.7 wide and 300/5 = 60 high, so cells
        // are 60.
        float itemSize = RectInLCS.width / _ReelsSize.Length;
        float height = RectInLCS.height;
        foreach (int sizeInRow in _ReelsSize) {
            height = Mathf.Min(height, RectInLCS.height / sizeInRow);
        }
        m_ItemSize = Mathf.Min(itemSize, height);
        
        m_Reels = new UISlotsReel[_ReelsSize.Length];
        for (int i = 0; i < _ReelsSize.Length; ++i) {
            // A missing or short data array leaves the later reels with null data.
            ReelData data = _ReelsData != null && _ReelsData.Length > i ? _ReelsData[i] : null;
            float cellHeight = m_ItemSize * _ReelsSize[i];
            // Reel i waits i*_SpinDelay and is offset by i*_SpinOffset so columns run in sequence;
            // each reel gets its own material, and this node is passed as its group only when
            // _ReelsGrouped is true.
            m_Reels[i] = UISlotsReel.Create(this, "reel_" + i, new Rect(0f, 0f, m_ItemSize, cellHeight), m_SlotsType, i * _SpinDelay, i * _SpinOffset, data, i, _ReelsSize[i], _AutoReposition, _ReelsFXGuids,
                m_Atlas, CreateMaterial(m_Atlas), _ReelsGrouped ? this : null);
        }
    }

    protected void StackReels() {
        // Width counts one cell per array slot, null slots included.
        float width = m_ItemSize * Length;
        float height = 0f;
        foreach (UISlotsReel reel in m_Reels) {
            if (reel.IsNotNULL()) {
                // Each reel becomes one cell wide and Count cells tall; the block height is that
                // of the tallest reel.
                reel.RectInLCS = new Rect(reel.RectInLCS.x, reel.RectInLCS.y, m_ItemSize, m_ItemSize * reel.Count);
                height = Mathf.Max(height, reel.RectInLCS.height);
            }
        }
        // Resizes this node around its current center so it holds every reel.
        Rect = new Rect(Rect.center.x - width / 2f, Rect.center.y - height / 2f, width, height);
        float mult = 0f;
        // mult places shorter reels within the block height: 0 at the top, 0.5 centered, 1 at the
        // bottom; e.g. heights 300 and 180 with Center give the shorter reel a 60 offset.
        switch (m_ReelsAlignment) {
            case VerticalAlignment.Up:      mult = 0f; break;
            case VerticalAlignment.Center:  mult = .5f; break;
            case VerticalAlignment.Down:    mult = 1f; break;
            default:                        mult = 0f; break;
        }
        // Reels are laid out left to right, one cell apart, from the block's left edge.
        float offsetX = RectInLCS.center.x - width / 2f;
        foreach (UISlotsReel reel in m_Reels) {
            reel.Offset = new Vector2(offsetX, (height - reel.RectInLCS.height) * mult);
            offsetX += m_ItemSize;
        }
    }

    /// <summary>
    /// Builds a uniform layout of _ColCount reels, each _RowCount tall, with signs dropped; e.g.
    /// (-5, 3) gives {3,3,3,3,3}.
    /// </summary>
    protected int[] GetReelsSize(int _ColCount, int _RowCount) {
        int i = Mathf.Abs(_ColCount);
        int j = Mathf.Abs(_RowCount);
        int[] result = new int[i];
        for (int k = 0; k < result.Length; ++k) {
            result[k] = j;
        }
        return result;
    }

    private UIMaterial CreateMaterial(SlotsAtlasManager _Atlas) {
        // Both arguments are ignored, so the same shader is returned for every blend mode.
        Func<UIMaterial, bool, Shader> loadShader = (_Material, _ForceBlend) => {
            return Shader.Find("UI/SlotsItem");
        };
        // The factory builds the Unity material on demand. It binds the atlas texture and
        // motion-blur texture only when an atlas exists, and binds the shared reel background and
        // foreground textures in every case.
        return new UISpecialMaterial(_Material => {
            Material mat = new Material(loadShader(_Material, _Material.ForceBlendMode));
            if (_Atlas != null) {
                mat.SetTexture("_MainTex", _Atlas.TextureForMaterial);
                mat.SetTexture("_BlurTex", _Atlas.MotionBlur);
            }
            mat.SetTexture("_BackgroundTex", SlotsTextureManager.Instance.ReelBackground);
            mat.SetTexture("_ForegroundTex", SlotsTextureManager.Instance.ReelForeground);
            return mat;
        }, loadShader, GetAttributes(), true);
    }
}
