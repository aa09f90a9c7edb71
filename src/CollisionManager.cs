/*
 * Static registry of enabled CollisionGroups that runs ray queries across all of them. Raycast
 * keeps the hit with the smallest Distance from any group, and RaycastAll joins every group's hits
 * into one unsorted array.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollisionManager
{
    public class HitInfo
    {
        public GameObject Collision;

        public Vector3 Point;

        public float Distance;

        public int Layer;

        public HitInfo(GameObject _Collision, Vector3 _Point, float _Distance)
        {
            Collision = _Collision;
            Point = _Point;
            Distance = _Distance;
        }
    }

    /// <summary>
    /// Shared by every caller; groups add themselves on enable and remove themselves on disable.
    /// </summary>
    private static List<CollisionGroup> m_Groups = new List<CollisionGroup>();

    public static void Register(CollisionGroup _Group)
    {
        // Ignores a duplicate registration.
        if (!m_Groups.Contains(_Group))
            m_Groups.Add(_Group);
    }

    public static void Unregister(CollisionGroup _Group)
    {
        m_Groups.Remove(_Group);
    }

    public static HitInfo Raycast(Ray _Ray, int _LayerMask, int _NativeLayerMask)
    {
        HitInfo optimal = null;
        foreach (CollisionGroup group in m_Groups)
        {
            CollisionManager.HitInfo hit = group.Hit(_Ray, _LayerMask, _NativeLayerMask);
            if (hit != null)
            {

                if (optimal == null || hit.Distance < optimal.Distance)
                    optimal = hit;
            }
        }

        return optimal;
    }

    public static HitInfo[] RaycastAll(Ray _Ray, int _LayerMask, int _NativeLayerMask)
    {
        List<HitInfo> ls = new List<HitInfo>();

        foreach (CollisionGroup group in m_Groups)
        {
            CollisionManager.HitInfo[] hits = group.HitAll(_Ray, _LayerMask, _NativeLayerMask);
            // HitAll returns null for groups that are filtered out or missed, and those are
            // skipped.
            if (hits!=null)
            {
                ls.AddRange(hits);
            }
        }

        

        return ls.ToArray();
    }
}
