/*
 * An info panel that unrolls sideways like a scroll. Create insets a clipping node by the FX's
 * side offsets, lets the caller's delegate fill a content node inside it, collapses it and
 * deactivates the object. Open reactivates it and plays. AnimationRoutine then sets the target
 * phase to 1, and Update moves m_Phase toward it, calling UpdateContent to widen the clip rect
 * from zero width at the centre to full width. LateUpdate keeps the FX's left and right roots on
 * the clip node's edges, so the scroll ends travel with the opening.
 */
using System.Collections;

using UnityEngine;


public class UISlotsBonusInfoUnicornBonus : UISlotsFX
{
    public delegate void CreateContentDelegate(UINode _Group, Rect _Rect);

    private SlotsBonusInfoFX m_FX;

    private float m_AnimationDuration;
    private float m_Phase;
    private float m_TargetPhase;

    private UINode m_ClipNode;
    private UINode m_Content;

    private Rect m_MaxRect;
    private Rect m_MinRect;


    public UISlotsBonusInfoUnicornBonus()    {    }


    public static UISlotsBonusInfoUnicornBonus Create(UINode _Group, string _ID, Rect _Rect, CreateContentDelegate _CreateContentDelegate, float _Scale, float _OpenDuration)
    {
        UISlotsBonusInfoUnicornBonus result = UITools.CreateObject< UISlotsBonusInfoUnicornBonus >(_Group, _ID);
        result.Create(_Rect, _CreateContentDelegate, _Scale, _OpenDuration);
        return result;
    }

    public void Open()
    {
        gameObject.SetActive(true);

        Play();
    }

    private void LateUpdate()
    {
        if(m_FX == null)
        {
            return;
        }

        if(m_FX.LeftRoot != null)
        {
            m_FX.LeftRoot.position = ExtensionVector.SetXY(m_FX.LeftRoot.position, new Vector2(m_ClipNode.RectInWCS.xMin, m_ClipNode.RectInWCS.center.y));
        }
        if (m_FX.RightRoot != null)
        {
            m_FX.RightRoot.position = ExtensionVector.SetXY(m_FX.RightRoot.position, new Vector2(m_ClipNode.RectInWCS.xMax, m_ClipNode.RectInWCS.center.y));
        }
    }

    private void Update()
    {
        if(m_ClipNode.IsNULL())
        {
            return;
        }
        // The exact-equality early return skips UpdateContent on every frame once the phase has
        // settled.
        if(m_Phase == m_TargetPhase)
        {
            return;
        }

        if(Mathf.Approximately(m_Phase, m_TargetPhase))
        {
            m_Phase = m_TargetPhase;
        }
        else if(m_Phase < m_TargetPhase)
        {
            // The phase steps by deltaTime / m_AnimationDuration. With the 0.3 s used by callers
            // and a 60 fps frame of about 0.0167 s, it rises about 0.056 per frame and reaches 1
            // in about 18 frames.
            m_Phase = Mathf.Clamp01(m_Phase + Time.deltaTime / m_AnimationDuration);
        }
        else if(m_Phase > m_TargetPhase)
        {
            m_Phase = Mathf.Clamp01(m_Phase - Time.deltaTime / m_AnimationDuration);
        }

        UpdateContent(m_Phase);
    }
    protected virtual void Create(Rect _Rect, CreateContentDelegate _CreateContentDelegate, float _Scale, float _OpenDuration)
    {
        this.Create(_Rect, "unicorn_scroll_fx", _Scale);

        m_Phase = 0f;
        m_TargetPhase = 0f;

        m_AnimationDuration = _OpenDuration;

        m_FX = FXNode.GetComponent< SlotsBonusInfoFX >();
        if(m_FX == null)
        {
            return;
        }

        // The inset is the larger side offset, and never negative. It is taken from both sides.
        // For a 250-wide panel with an offset of 20, the clip node starts at x + 20 and is 210
        // wide.
        float horizontalOffset = Mathf.Max(0f, m_FX.LeftRootOffset, m_FX.RightRootOffset);
        m_ClipNode = UINode.Create(this, "clip_node", new Rect(RectInLCS.x + horizontalOffset, RectInLCS.y, RectInLCS.width - horizontalOffset * 2.0f, RectInLCS.height), false );
        m_ClipNode.EnableAttribute(UIAttributeClipping.ID);
        m_MaxRect = m_ClipNode.Rect;
        // This rect has zero width at the panel centre and full height, and phase 0 collapses the
        // clip node to it.
        m_MinRect = new Rect(RectInLCS.center.x, RectInLCS.y, 0f, RectInLCS.height);


        m_Content = UINode.Create(m_ClipNode, "content", m_ClipNode.RectInLCS, false);

        if(_CreateContentDelegate != null)
        {
            // The content area leaves 10 units at the top and 20 at the bottom: it is shifted down
            // by 10 and its height is cut by 30.
            _CreateContentDelegate(m_Content, new Rect(m_Content.RectInLCS.x, m_Content.RectInLCS.y + 10f, m_Content.RectInLCS.width, m_Content.RectInLCS.height - 30f));
        }

        // The panel is collapsed before it is hidden, so that Open starts from a closed scroll.
        UpdateContent(0f);

        // Start gameobject as disabled
        gameObject.SetActive(false);
    }

    protected override IEnumerator AnimationRoutine()
    {
        // The target is set before the base routine runs, so Update starts animating toward fully
        // open.
        m_TargetPhase = 1f;

        return base.AnimationRoutine();
    }

    void UpdateContent(float _Phase)
    {
        m_ClipNode.Rect = EaseFunction.EaseIn.Get(m_MinRect, m_MaxRect, _Phase);
        // The content keeps the full width and is shifted left by half the missing width, so it
        // stays centred while the clip reveals it. With a max width of 210 and a clip width of
        // 105, the content x is clip x - 52.5.
        m_Content.Rect = new Rect(m_ClipNode.RectInLCS.x + (m_ClipNode.Rect.width - m_MaxRect.width) / 2.0f, m_ClipNode.RectInLCS.y, m_MaxRect.width, m_MaxRect.height);
    }
}
