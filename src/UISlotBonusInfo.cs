/*
 * An abstract panel that opens like an unrolling scroll. A clipped center strip widens from zero
 * width at the middle to full width, while the left and right scroll images ride its edges. Create
 * builds the node tree and leaves the panel hidden at phase 0. Open shows it and sets the target
 * phase to 1, after which Update moves the phase toward the target each frame and UpdateContent
 * lays out the nodes. Subclasses supply the three styles and may override the piece builders, the
 * vertical offset and the layout.
 */
using UnityEngine;

public abstract class UISlotBonusInfo : UINode {
    //************************************************************************//
    
    public delegate void CreateContentDelegate(UINode _Group, Rect _Rect);

    //************************************************************************//

    protected const  float DEFAULT_ANIMATION_DURATION = 0.75f;

    //************************************************************************//

    private UINode m_ScaleNode;
    private UINode m_ClipNode;
    private UINode m_Content;
    private UINode m_LeftRoot;
    private UINode m_RightRoot;

    private Rect m_MaxRect;
    private Rect m_MinRect;
    
    /// <summary>
    /// Current and target opening, both in the range 0 to 1, where 0 is closed and 1 is fully open.
    /// </summary>
    private float m_Phase;
    private float m_TargetPhase;
    private float m_AnimationDuration;

    private float m_ScrollWidth;
    private float m_CenterVerticalOffset;
    private float m_CenterHorizontalOffset;

    //************************************************************************//

    protected abstract UIStyle LeftStyle { get; }
    protected abstract UIStyle CenterStyle { get; }
    protected abstract UIStyle RightStyle { get; }

    //************************************************************************//

    protected UINode ScaleNode { get { return m_ScaleNode; } }

    //************************************************************************//

    private void Update() {
        if (m_ClipNode.IsNULL()) {
            return;
        }

        if (m_Phase == m_TargetPhase) {
            return;
        }
        
        if (Mathf.Approximately(m_Phase, m_TargetPhase)) {
            m_Phase = m_TargetPhase;
        } else if (m_Phase < m_TargetPhase) {
            // The phase steps by deltaTime divided by the duration, so a duration of 0.75 opens
            // fully in 0.75 seconds at any frame rate.
            m_Phase = Mathf.Clamp01(m_Phase + Time.deltaTime / m_AnimationDuration);
        } else if (m_Phase > m_TargetPhase) {
            m_Phase = Mathf.Clamp01(m_Phase - Time.deltaTime / m_AnimationDuration);
        }

        UpdateContent(m_Phase, m_TargetPhase);
    }

    //************************************************************************//

    protected virtual void Create(Rect _Rect, CreateContentDelegate _CreateContentDelegate, float _AnimationDuration) {
        Create(_Rect);

        m_AnimationDuration = _AnimationDuration;
        // A zero-size node at the panel center. Root is offset back by the center, so scaling this
        // node (exposed as ScaleNode) scales the panel about its middle.
        m_ScaleNode = UINode.Create(this, "scale_node",
                                    new Rect(RectInLCS.center.x, RectInLCS.center.y, 0f, 0f),
                                    false);
        
        //*********//
        
        var root = UINode.Create(m_ScaleNode, "root", 
                                 new Rect(-RectInLCS.center.x, -RectInLCS.center.y, RectInLCS.width, RectInLCS.height),
                                 false);
        // Each scroll piece is as wide as the panel height times the left sprite's aspect. For
        // example, a height of 100 and an aspect of 0.6 give 60, and a quarter of that (15) is how
        // far each piece overlaps the center strip.
        m_ScrollWidth = root.RectInLCS.height * LeftStyle.SpriteSize.Aspect;
        // Called before the clip node exists, so an override must not depend on nodes that Create
        // builds later.
        m_CenterVerticalOffset = GetCenterVerticalOffset();
        m_CenterHorizontalOffset = m_ScrollWidth * 0.25f;
        
        //*********//
        
        m_ClipNode = UINode.Create(root, "clip_node", 
            new Rect(m_ScrollWidth - m_CenterHorizontalOffset, m_CenterVerticalOffset,
                root.RectInLCS.width - (m_ScrollWidth - m_CenterHorizontalOffset) * 2,
                root.RectInLCS.height - m_CenterVerticalOffset * 2),
            false);
        m_ClipNode.EnableAttribute(UIAttributeClipping.ID, true);
        
        // The full-open strip: with a scroll width of 60 and an overlap of 15, it starts 45 in
        // from the root's left edge and is 90 narrower than the root. The closed strip below has
        // zero width at the root's horizontal center and the same height.
        m_MaxRect = m_ClipNode.Rect;
        m_MinRect = new Rect(root.RectInLCS.center.x, root.RectInLCS.y + m_CenterVerticalOffset,
                             0, root.RectInLCS.height - m_CenterVerticalOffset * 2);
        
        // The content keeps the full-open size; UpdateContent recenters it inside the narrower
        // strip.
        m_Content = UINode.Create(m_ClipNode, "content", m_ClipNode.RectInLCS, false);
        
      // The background extends 10 units past the content on each side horizontally.
      UIImage.Create(m_Content, "background", new RectOffset(10,10,0,0).Add(m_Content.RectInLCS), CenterStyle, false);

        // The content rect is inset by the vertical offset at top and bottom, then by the center
        // style's padding.
        if (_CreateContentDelegate != null) {
            _CreateContentDelegate(m_Content, 
                                   CenterStyle.Padding.Remove(new Rect(0, m_CenterVerticalOffset, 
                                                                       m_Content.RectInLCS.width, 
                                                                       m_Content.RectInLCS.height - m_CenterVerticalOffset * 2)));
        }
        
        //*********//

        m_LeftRoot = UINode.Create(root, "left_root",
                                   new Rect(root.RectInLCS.x + 5, root.RectInLCS.y, m_ScrollWidth, 
                                            root.RectInLCS.height),
                                   false);
        CreateLeft(m_LeftRoot, m_LeftRoot.RectInLCS);

        m_RightRoot = UINode.Create(root, "right_root", 
                                    new Rect(root.RectInLCS.xMax  - m_ScrollWidth, 
                                                  root.RectInLCS.y, m_ScrollWidth,
                                             root.RectInLCS.height),
                                    false);
        CreateRight(m_RightRoot, m_RightRoot.RectInLCS);

        //*********//
        
        m_Phase = 0f;
        m_TargetPhase = 0f;
        UpdateContent(0f, 0f);
        gameObject.SetActive(false);
    }

    //************************************************************************//

    public void Open() {
        gameObject.SetActive(true);
        m_TargetPhase = 1f;
    }

    //************************************************************************//
    
    protected virtual void CreateLeft(UINode _Root, Rect _Rect) {
        UIImage.Create(_Root, "left_scroll", _Rect, LeftStyle, false);
    }
    
    //************************************************************************//
    
    protected virtual void CreateRight(UINode _Root, Rect _Rect) {
        UIImage.Create(_Root, "right_scroll", _Rect, RightStyle, false);
    }

    //************************************************************************//

    protected virtual float GetCenterVerticalOffset() {
        return 0f;
    }

    //************************************************************************//

    protected virtual void UpdateContent(float _Phase, float _TargetPhase) {
        // Eases the strip between the closed and open rects. With a strip 100 wide and a full
        // width of 310, the content sits at x -105, so its middle stays at the strip's middle.
        m_ClipNode.Rect = EaseFunction.EaseIn.Get(m_MinRect, m_MaxRect, _Phase);
        m_Content.Rect = new Rect((m_ClipNode.Rect.width - m_MaxRect.width) / 2, 0f, 
                                  m_MaxRect.width, m_MaxRect.height);

        // Each scroll piece sits outside the strip but overlaps it by the quarter-width offset;
        // with the numbers above, the left piece lands at x 0 at full open. Both pieces take the
        // left root's height.
        m_LeftRoot.Rect = new Rect(m_ClipNode.Rect.x - (m_ScrollWidth - m_CenterHorizontalOffset), 0f,
                                    m_ScrollWidth, m_LeftRoot.Rect.height);
        m_RightRoot.Rect = new Rect(m_ClipNode.Rect.xMax - m_CenterHorizontalOffset, 0f,
                                    m_ScrollWidth, m_LeftRoot.Rect.height);
    }
}
