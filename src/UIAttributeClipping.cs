/*
 * Attaches a clip area to a node's material in one of two ways, chosen per material. Materials
 * that clip by texture get the node's rectangle as world-space corners in the clip-area vector.
 * All other materials get the index of a UIClipArea component. That component is added to the
 * node's game object when the reference count rises above zero and is destroyed when the count
 * returns to zero.
 */
using System;
using UnityEngine;

[UIAttribute.Register]
public class UIAttributeClipping : UIAttribute {
    public static int ID;

    private readonly int m_MaterialClipAreaID;
    private readonly int m_MaterialClipMaskID;

    private UIClipArea m_ClipArea;

    public UIAttributeClipping(UINode _Root) : base(_Root) {
        m_MaterialClipAreaID = Shader.PropertyToID("_ClipArea");
        m_MaterialClipMaskID = Shader.PropertyToID("_ClipMask");
    }

    public override int TypeID {
        get { return ID; }
    }

    public override int References {
        get { return base.References; }
        set {
            base.References = value;

            // Adding the component only when none exists keeps repeated increments from stacking
            // several components on one object.
            if (References > 0 && m_ClipArea == null) {
                m_ClipArea = Root.gameObject.AddComponent<UIClipArea>();
            } else if (References == 0 && m_ClipArea != null) {
                GameObject.DestroyImmediate(m_ClipArea);
            }
        }
    }

    public override void Apply(UIMaterial _Material) {
        if (_Material.UseTexClip) {
            var rect = Root.RectInLCS;
            var min = rect.min;
            var max = rect.max;

            var local2World = Root.transform.localToWorldMatrix;
            min = local2World.MultiplyPoint3x4(min);
            max = local2World.MultiplyPoint3x4(max);
            var clipArea = new Vector4(min.x, min.y, max.x, max.y);

            _Material.Material.SetVector(m_MaterialClipAreaID, clipArea);
        } else {
            if (m_ClipArea != null)
                m_ClipArea.Use();

            // The material caches the last index it received, so the shader mask is rewritten only
            // when the index changes.
            if (m_ClipArea != null && _Material.ClipAreaID != m_ClipArea.Index)
                _Material.Material.SetInt(m_MaterialClipMaskID, m_ClipArea.Index);

            if (m_ClipArea != null)
                _Material.ClipAreaID = m_ClipArea.Index;
        }
    }
}
