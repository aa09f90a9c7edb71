/*
 * Binds a UIScratch mask texture to the node's material. It also sets a scratch-area vector
 * holding the node's world x and y and the reciprocals of its rect width and height. Nothing is
 * set when no scratch object is present.
 */
using UnityEngine;

[UIAttribute.Register]
public class UIAttributeScratching : UIAttribute {
    public static int ID;

    private readonly int m_MaterialScretchMaskID;
    private readonly int m_MaterialScratchArea;

    private readonly UIScratch m_Scratch;


    public UIAttributeScratching(UINode _Root, UIScratch _Scratch) : base(_Root) {
        m_MaterialScretchMaskID = Shader.PropertyToID("_SkretchMask");
        m_MaterialScratchArea = Shader.PropertyToID("_ScratchArea");

        m_Scratch = _Scratch;
    }

    public override int TypeID { get { return ID; } }

    public override void Apply(UIMaterial _Material) {
        if (m_Scratch.IsNotNULL()) {
            _Material.Material.SetTexture(m_MaterialScretchMaskID, m_Scratch.Mask);
            // A rect 200 units wide gives 0.005 in the z component.
            _Material.Material.SetVector(m_MaterialScratchArea,
                new Vector4(Root.transform.position.x, Root.transform.position.y,
                            1f/Root.Rect.width, 1f/Root.Rect.height));
        }
    }
}
