/*
 * Answers ray queries against this object's CollisionObject children through a lazily built
 * uniform 2D grid in local space. The group registers with CollisionManager on enable, and the
 * first query after Invalidate rebuilds the grid, listing each child in every cell its bounds
 * overlap. A query clips the ray to the group's bounds, walks only the cells that segment covers,
 * and raises a request id so each child is tested once. Hit returns the nearest hit tagged with
 * m_Layer; HitAll returns every hit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CollisionGroup : MonoBehaviour
{
    /// <summary>
    /// Local axis indices (0 = x, 1 = y, 2 = z) spanned by the grid; the third axis is not divided
    /// into cells.
    /// </summary>
    [SerializeField]
    private int m_Axis0;

    [SerializeField]
    private int m_Axis1;

    /// <summary>
    /// Custom layer checked against _LayerMask in Hit and HitAll and copied into the nearest hit.
    /// </summary>
    [SerializeField]
    private int m_Layer;

    /// <summary>
    /// False until the grid is built; Invalidate clears it so the next query rebuilds.
    /// </summary>
    private bool m_IsValid;

    private Bounds m_Bounds;
    private List<CollisionObject>[,] m_Cells;
    private float m_Width;
    private int m_NumCellsX;
    private float m_Height;
    private int m_NumCellsY;
    private int m_RequestID;

    private void OnEnable()
    {
        CollisionManager.Register(this);
    }

    private void OnDisable()
    {
        CollisionManager.Unregister(this);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(m_Bounds.center, m_Bounds.size);
    }

    public void Invalidate()
    {
        m_IsValid = false;
    }

    /// <summary>
    /// _NativeLayerMask filters on the GameObject's Unity layer and defaults to all layers;
    /// _LayerMask filters on m_Layer.
    /// </summary>
    public CollisionManager.HitInfo Hit(Ray _Ray, int _LayerMask, int _NativeLayerMask = -1)
    {
        if (((1 << gameObject.layer) & _NativeLayerMask) == 0)
        {
            return null;
        }

        if (!PrepareCollisionData() || ((1 << m_Layer) & _LayerMask) == 0)
            return null;

        Ray ray = transform.InverseTransformRay(_Ray);

        float tMin = 0.0f;
        float tMax = 0.0f;
        // tMin and tMax bound the part of the ray inside the group's box, and their points span
        // the region of cells to visit.
        if (!Intersection(m_Bounds, ray, out tMin, out tMax))
            return null;

        Vector3 p0 = ray.GetPoint(tMin);
        Vector3 p1 = ray.GetPoint(tMax);

        Bounds bounds = new Bounds();
        bounds.SetMinMax(Vector3.Min(p0, p1), Vector3.Max(p0, p1));

        // Marking new request for collision
        ++m_RequestID;

        CollisionManager.HitInfo optimal = null;
        IterateCells(
            bounds.min, bounds.max,
            (int x, int y) =>
            {
                if (m_Cells[x, y] == null)
                    return;


                foreach (CollisionObject collision in m_Cells[x, y])
                {
                    GameObject activeGO = collision.gameObject;
                    if (!activeGO.activeInHierarchy)
                        continue;

                    // Hit receives the world ray, and the shared request id stops a child listed
                    // in several cells from being tested twice.
                    CollisionManager.HitInfo hit = collision.Hit(_Ray, m_RequestID);
                    if (hit != null)
                    {
                        // Squared distances order hits the same way true distances do.
                        if (optimal == null || hit.Distance < optimal.Distance)
                            optimal = hit;
                    }
                }
            });

        if (optimal != null)
        {
            optimal.Layer = m_Layer;
        }

        return optimal;
    }

    /// <summary>
    /// Uses the same filtering and cell walk as Hit but returns every hit in cell order: null when
    /// filtered out or missed, empty when no child is hit.
    /// </summary>
    public CollisionManager.HitInfo[] HitAll(Ray _Ray, int _LayerMask, int _NativeLayerMask = -1)
    {
        if (((1 << gameObject.layer) & _NativeLayerMask) == 0)
        {
            return null;
        }

        if (!PrepareCollisionData() || ((1 << m_Layer) & _LayerMask) == 0)
            return null;

        Ray ray = transform.InverseTransformRay(_Ray);

        float tMin = 0.0f;
        float tMax = 0.0f;
        if (!Intersection(m_Bounds, ray, out tMin, out tMax))
            return null;

        Vector3 p0 = ray.GetPoint(tMin);
        Vector3 p1 = ray.GetPoint(tMax);

        Bounds bounds = new Bounds();
        bounds.SetMinMax(Vector3.Min(p0, p1), Vector3.Max(p0, p1));

        // Marking new request for collision
        ++m_RequestID;

        List<CollisionManager.HitInfo> all = new List<CollisionManager.HitInfo>();
        IterateCells(
            bounds.min, bounds.max,
            (int x, int y) =>
            {
                if (m_Cells[x, y] == null)
                    return;


                foreach (CollisionObject collision in m_Cells[x, y])
                {
                    GameObject activeGO = collision.gameObject;
                    if (!activeGO.activeInHierarchy)
                        continue;

                    CollisionManager.HitInfo hit = collision.Hit(_Ray, m_RequestID);
                    if (hit != null)
                    {
                        all.Add(hit);
                    }
                }
            });

        return all.ToArray();
    }

    /// <summary>
    /// Slab test in the box's own space: each axis narrows the entry and exit parameters, and the
    /// ray misses if the interval empties or ends behind the origin. _tmin is negative when the
    /// origin is inside. For example, a unit-extent box centered at 5 on x with a ray along +x from
    /// 0 gives 4 and 6.
    /// </summary>
    private bool Intersection(Bounds _Bounds, Ray _Ray, out float _tmin, out float _tmax)
    {
        _tmin = float.NegativeInfinity;
        _tmax = float.PositiveInfinity;

        Vector3 delta = _Bounds.center - _Ray.origin;
        Vector3 extents = _Bounds.extents;

        for (int axis = 0; axis < 3; axis++)
        {
            float invDirection = 1.0f / _Ray.direction[axis];
            float t1 = (delta[axis] + extents[axis]) * invDirection;
            float t2 = (delta[axis] - extents[axis]) * invDirection;

            float tNear = t1 < t2 ? t1 : t2;
            float tFar = t1 < t2 ? t2 : t1;

            if (tNear > _tmin)
                _tmin = tNear;
            if (tFar < _tmax)
                _tmax = tFar;

            if (_tmin > _tmax || _tmax < 0.0f)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Rebuilds only when invalid and reports whether a grid exists; with no children the grid is
    /// dropped, so queries return null.
    /// </summary>
    private bool PrepareCollisionData()
    {
        if (!m_IsValid)
        {
            m_IsValid = true;

            var objects = GetComponentsInChildren<CollisionObject>(true);
            if (objects.Length == 0)
            {
                m_Cells = null;
                return false;
            }

            // Starts as an inverted box of negative infinite size, so the first Encapsulate takes
            // the first child's bounds exactly instead of growing from the origin.
            m_Bounds = new Bounds(Vector3.zero, float.NegativeInfinity * Vector3.one);
            foreach (CollisionObject o in objects)
            {
                Bounds bounds = o.GetBounds(transform.worldToLocalMatrix);
                m_Bounds.Encapsulate(bounds);
                m_Width += bounds.size[m_Axis0];
                m_Height += bounds.size[m_Axis1];
            }

            if (!m_Bounds.IsValid())
            {
                return m_Cells != null;
            }

            // Cell size is the summed child sizes along each grid axis divided by the child count.
            m_Width /= objects.Length;
            m_Height /= objects.Length;

            // One extra cell per axis covers the far edge; bounds 10 wide with cell width 2 give
            // ceil(5) + 1 = 6 cells.
            m_NumCellsX = Mathf.CeilToInt(m_Bounds.size[m_Axis0] / m_Width) + 1;
            m_NumCellsY = Mathf.CeilToInt(m_Bounds.size[m_Axis1] / m_Height) + 1;

            Print.Log("Create collision grid: " + m_NumCellsX + "x" + m_NumCellsY);

            m_Cells = new List<CollisionObject>[m_NumCellsX, m_NumCellsY];

            foreach (CollisionObject o in objects)
            {
                Bounds bounds = o.GetBounds(transform.worldToLocalMatrix);
                IterateCells(bounds.min, bounds.max, (int x, int y) =>
                {
                    if (m_Cells[x, y] == null)
                    {
                        m_Cells[x, y] = new List<CollisionObject>();
                    }

                    m_Cells[x, y].Add(o);
                });
            }
        }

        return m_Cells != null;
    }

    /// <summary>
    /// Converts a local box to cell ranges. Offsets from the grid minimum are clamped at zero and
    /// divided by cell size, then floored for the start and ceiled for the exclusive end. For
    /// example, cell width 2 and an extent from 3 to 5 past the minimum visit cells 1 and 2; cells
    /// outside the grid are skipped.
    /// </summary>
    private void IterateCells(Vector3 _Min, Vector3 _Max, Action<int, int> _Action)
    {
        Vector3 p0 = Vector3.Max(Vector3.zero, _Min - m_Bounds.min);
        p0[m_Axis0] /= m_Width;
        p0[m_Axis1] /= m_Height;

        Vector3 p1 = Vector3.Max(Vector3.zero, _Max - m_Bounds.min);
        p1[m_Axis0] /= m_Width;
        p1[m_Axis1] /= m_Height;

        int minX = Mathf.FloorToInt(p0[m_Axis0]);
        int maxX = Mathf.CeilToInt(p1[m_Axis0]);

        int minY = Mathf.FloorToInt(p0[m_Axis1]);
        int maxY = Mathf.CeilToInt(p1[m_Axis1]);

        for (int x = minX; x < maxX; ++x)
        {
            for (int y = minY; y < maxY; ++y)
            {
                if (x < 0 || x >= m_NumCellsX)
                    continue;
                if (y < 0 || y >= m_NumCellsY)
                    continue;

                _Action(x, y);
            }
        }
    }
}
