/*
 * Feeds the shader a motion phase and the node's clip-space position. The phase snaps to 1 while
 * the node's world scale differs from 1 or it is rotated about z, and otherwise decays to 0 over
 * 0.1 seconds. Both values are recomputed at most once per UICamera render pass. Every material
 * applied in that pass reuses them, and each material is written only when its cached copy
 * differs.
 */
using UnityEngine;

[UIAttribute.Register]
public class UIAttributeMoving : UIAttribute {
    public static int ID;

    private readonly int m_MaterialMovingID;
    private readonly int m_MaterialMovingPositionID;

    private float m_MovingPhase;
    private Vector3 m_MovingPoint;
    private int m_FrameCount;

    public UIAttributeMoving(UINode _Root) : base(_Root) {
        m_MaterialMovingID = Shader.PropertyToID("_Moving");
        m_MaterialMovingPositionID = Shader.PropertyToID("_MovingPosition");
    }

    public override int TypeID { get { return ID; } }


    #region UIAttribute

    public override void Apply(UIMaterial _Material) {
        // Calc values per frame
        if (m_FrameCount != UICamera.renderCallCount) {
            var scale = Root.transform.lossyScale;
            var angle = Root.transform.eulerAngles;

            if (!Mathf.Approximately(scale.x, 1f) || !Mathf.Approximately(scale.y, 1f) || !Mathf.Approximately(angle.z, 0f)) {
                m_MovingPhase = 1f;
            } else {
                // At 60 fps, deltaTime is about 0.0167, so each frame subtracts about 0.167 and
                // the phase falls from 1 to 0 in six frames.
                m_MovingPhase = Mathf.Clamp01(m_MovingPhase - Time.deltaTime/0.1f);
            }

            var view2World = UICamera.instance.transform.worldToLocalMatrix;
            var projection = UICamera.Camera.projectionMatrix;

            m_MovingPoint = (projection*view2World).MultiplyPoint(Root.transform.position);
        }

        m_FrameCount = UICamera.renderCallCount;

        if (_Material.MovingPhase != m_MovingPhase)
            _Material.Material.SetFloat(m_MaterialMovingID, m_MovingPhase);

        _Material.MovingPhase = m_MovingPhase;


        if (_Material.MovingPoint != m_MovingPoint)
            _Material.Material.SetVector(m_MaterialMovingPositionID, m_MovingPoint);

        _Material.MovingPoint = m_MovingPoint;
    }

    #endregion
}
