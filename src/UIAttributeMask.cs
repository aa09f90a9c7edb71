/*
 * On every Apply, writes the node's rectangle to the material's clip-area vector as world-space
 * corners packed as (min.x, min.y, max.x, max.y).
 */
using UnityEngine;

[UIAttribute.Register]
public class UIAttributeMask : UIAttribute {
    public static int ID;

    private readonly int m_MaterialClipAreaID;


    public UIAttributeMask(UINode _Root) : base(_Root) {
        m_MaterialClipAreaID = Shader.PropertyToID("_ClipArea");
    }

    public override int TypeID { get { return ID; } }

    public override void Apply(UIMaterial _Material) {
        var rect = Root.RectInLCS;
        var min = rect.min;
        var max = rect.max;

        var local2World = Root.transform.localToWorldMatrix;
        // Only these two corners are transformed, so a rotated node yields the box spanned by the
        // two transformed points.
        min = local2World.MultiplyPoint3x4(min);
        max = local2World.MultiplyPoint3x4(max);
        var clipArea = new Vector4(min.x, min.y, max.x, max.y);

        _Material.Material.SetVector(m_MaterialClipAreaID, clipArea);
    }

    


}
