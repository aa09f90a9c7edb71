/*
 * Box-shaped collision object for CollisionGroup's grid; it tests rays against a Bounds kept in
 * the object's local space and reports the world hit point with its squared distance.
 */
using UnityEngine;

public class CollisionBox : CollisionObject
{
    [SerializeField]
    private Bounds m_Bounds;

    /// <summary>
    /// Id of the last query tested; a box listed in several grid cells is tested once per query,
    /// because the group raises the id for each ray.
    /// </summary>
    private int m_RequestID;

    public override Bounds GetBounds(Matrix4x4 _Space)
    {
        return transform.TransformBounds(m_Bounds, _Space);
    }

    public override CollisionManager.HitInfo Hit(Ray _Ray, int _RequestID)
    {
        if (m_RequestID == _RequestID)
            return null;

        m_RequestID = _RequestID;

        Ray ray = transform.InverseTransformRay(_Ray);
        float distance = 0.0f;
        if (m_Bounds.IntersectRay(ray, out distance))
        {
            // Distance is squared, which keeps the ordering and avoids a square root.
            Vector3 point = transform.localToWorldMatrix.MultiplyPoint(ray.GetPoint(distance));
            return new CollisionManager.HitInfo(gameObject, point, (point - _Ray.origin).sqrMagnitude);
        }

        return null;
    }

    /// <summary>
    /// Swaps a BoxCollider for a CollisionBox with the same center and size, destroying the
    /// collider at once.
    /// </summary>
    public static void Replace(BoxCollider _Collider)
    {
        CollisionBox box = _Collider.gameObject.AddComponent<CollisionBox>();
        box.m_Bounds = new Bounds(_Collider.center, _Collider.size);
        DestroyImmediate(_Collider);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(m_Bounds.center, m_Bounds.size);
    }
}
