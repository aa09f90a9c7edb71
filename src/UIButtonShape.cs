/*
 * Hit-test shapes for buttons: a shape reports whether a position intersects it and may draw
 * editor gizmos. The mesh shape's outline is drawn by adding its vertices to the node's world
 * position.
 */
using UnityEngine;

public abstract class UIButtonShape {
    public abstract bool Intersect(Vector2 _Position);

    public virtual void DrawGizmos(UINode _Node) {
    }
}

public class UIButtonShapeMesh : UIButtonShape {
    private readonly Vector2[] m_Vertices;

    public UIButtonShapeMesh(Vector2[] _Vertices) {
        m_Vertices = _Vertices;
    }

    public override bool Intersect(Vector2 _Position) {
        // Fewer than three vertices cannot form a polygon, so a null or short array counts every
        // position as a hit.
        return (m_Vertices == null || m_Vertices.Length < 3) || Utility.Intersect(_Position, m_Vertices);
    }

    public override void DrawGizmos(UINode _Node) {
        if (_Node.IsNULL() || m_Vertices == null)
            return;

        Gizmos.color = Color.green;

        Vector3 pos = _Node.transform.position;

        for (int i = 0; i < m_Vertices.Length; i++) {
            // The modulo wraps the last vertex back to the first, closing the outline.
            int nextIndex = (i + 1)%m_Vertices.Length;
            Vector3 p1 = pos + (Vector3) m_Vertices[i];
            Vector3 p2 = pos + (Vector3) m_Vertices[nextIndex];

            Gizmos.DrawLine(p1, p2);
        }

        Gizmos.color = Color.white;
    }
}
