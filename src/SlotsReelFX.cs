/*
 * Places and scales an effect object to fill a given rect. Initialize stores the rect and moves
 * the transform to the point picked by the alignment's pivot. It then scales the object against
 * the serialized reference width and height according to the scale mode. OnValidate reruns it with
 * the stored rect, so edits in the editor apply at once.
 */
using UnityEngine;

public class SlotsReelFX : MonoBehaviour {
    public enum ReelFXScaleMode {
        
        ScaleBySize,
        
        ScaleByWidth,
        
        ScaleByHeight
    }

    [SerializeField][HideInInspector] private Rect m_Rect;
    [SerializeField][HideInInspector] private ReelFXScaleMode m_ScaleMode;
    [SerializeField][HideInInspector] private float m_Width;
    [SerializeField][HideInInspector] private float m_Height;
    [SerializeField][HideInInspector] private TextAnchor m_Alignment = TextAnchor.MiddleCenter;

    private void OnValidate() { Initialize(m_Rect); }

    public void Initialize(Rect _Rect) {
        m_Rect = _Rect;

        var sourceWidth = m_Rect.width;
        var sourceHeight = m_Rect.height;
        // A rect with zero area leaves the transform untouched, though the rect itself is still
        // stored.
        if (Mathf.Approximately(0f, sourceWidth * sourceHeight)) {
            return;
        }

        var pivot = m_Alignment.GetPivot();
        transform.localPosition =
            new Vector3(m_Rect.x + m_Rect.width * pivot.x, m_Rect.y + m_Rect.height * pivot.y, 1f);

        // For example, a 200×100 rect against a 100×100 reference gives scaleX 2 and scaleY 1, and
        // ScaleByWidth then yields a uniform scale of 2.
        var scaleX = m_Rect.width / m_Width;
        var scaleY = m_Rect.height / m_Height;
        switch (m_ScaleMode) {
            case ReelFXScaleMode.ScaleBySize: transform.localScale = new Vector3(scaleX, scaleY, 1f); break;
            case ReelFXScaleMode.ScaleByWidth: transform.localScale = new Vector3(scaleX, scaleX, 1f); break;
            case ReelFXScaleMode.ScaleByHeight: transform.localScale = new Vector3(scaleY, scaleY, 1f); break;
        }
    }

}
