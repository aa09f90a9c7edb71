/*
 * Mesh-based collider for a custom raycast system. GetBounds lazily copies the mesh's vertices and
 * triangles and caches a local-space box around every indexed vertex. Hit needs that cached data,
 * so before the first GetBounds call it returns null. Hit moves the world ray into local space,
 * rejects it against the box, then tests the triangles in index order and reports the first one
 * hit. Replace swaps a MeshCollider for this component with the same shared mesh.
 */
using UnityEngine;

public class CollisionMesh : CollisionObject
{	
	#region Members
	
	[SerializeField]
	private Mesh m_Mesh;
	
	private Vector3[] m_Vertices;
	private int[] m_Triangles;
	
	private bool m_BoxValid;
	private Bounds m_BoundBox;
	
	private int m_RequestID;
	
	#endregion
	#region Methods
	
	public override Bounds GetBounds(Matrix4x4 _Space)
	{
		if (!m_BoxValid)
		{
			// A size of negative infinity makes min +∞ and max −∞, so the first Encapsulate sets
			// both to that vertex; without a mesh the box keeps these values.
			m_BoundBox = new Bounds(Vector3.zero, Mathf.NegativeInfinity * Vector3.one);
			
			if (m_Mesh != null)
			{
				m_Vertices = m_Mesh.vertices;
				m_Triangles = m_Mesh.triangles;
				
				for (int i = 0; i < m_Triangles.Length; i += 3)
				{
					int pt0 = m_Triangles[i];
					int pt1 = m_Triangles[i + 1];
					int pt2 = m_Triangles[i + 2];
					
					m_BoundBox.Encapsulate(m_Vertices[pt0]);
					m_BoundBox.Encapsulate(m_Vertices[pt1]);
					m_BoundBox.Encapsulate(m_Vertices[pt2]);
				}
			}
			m_BoxValid = true;
		}
		
		return transform.TransformBounds(m_BoundBox, _Space);
	}
	
	public override CollisionManager.HitInfo Hit(Ray _Ray, int _RequestID)
	{
		// A repeated request ID means this object was already tested in the current query, so it
		// answers null instead of a second hit.
		if (m_RequestID == _RequestID) return null;
		m_RequestID = _RequestID;
		
		if (m_Vertices == null || m_Triangles == null) return null;
		
		Ray localRay = transform.InverseTransformRay(_Ray);
		
		if (!m_BoundBox.IntersectRay(localRay)) return null;
		
		for (int i = 0; i < m_Triangles.Length; i += 3)
		{
			int pt0 = m_Triangles[i];
			int pt1 = m_Triangles[i + 1];
			int pt2 = m_Triangles[i + 2];
			
			float dist = Mathf.Infinity;
			if (Intersection(m_Vertices[pt0], m_Vertices[pt1], m_Vertices[pt2], localRay, out dist))
			{
				Vector3 hitPos = transform.localToWorldMatrix.MultiplyPoint(localRay.GetPoint(dist));
				
				return new CollisionManager.HitInfo(gameObject, hitPos, (hitPos - _Ray.origin).sqrMagnitude);
			}
		}
		
		return null;
	}
	
	#endregion
	#region Static methods
	
	public static void Replace(MeshCollider _Collider)
	{
		CollisionMesh collisionMesh = _Collider.gameObject.AddComponent<CollisionMesh>();
		collisionMesh.m_Mesh = _Collider.sharedMesh;
		
		DestroyImmediate(_Collider);
	}
	
	#endregion
	#region Private methods
	
	private bool Intersection(Vector3 _pt0, Vector3 _pt1, Vector3 _pt2, Ray _ray, out float _dist)
	{
		_dist = Mathf.Infinity;
		
		Vector3 edge1 = _pt1 - _pt0;
		Vector3 edge2 = _pt2 - _pt0;

		Vector3 pvec = Vector3.Cross(_ray.direction, edge2);

		float det = Vector3.Dot(edge1, pvec);

		// A det below epsilon rejects rays parallel to the triangle and triangles whose winding
		// faces away from the ray, so only one side of each triangle can be hit.
		if (det < Mathf.Epsilon) return false;

		Vector3 tvec = _ray.origin - _pt0;
		float u = Vector3.Dot(tvec, pvec);

		// u and v are barycentric weights still scaled by det, so they are checked against det
		// instead of 1, which avoids a division for rejected triangles.
		if (u < 0 || u > det) return false;

		Vector3 qvec = Vector3.Cross(tvec, edge1);

		float v = Vector3.Dot(_ray.direction, qvec);

		if (v < 0 || u + v > det) return false;

		// Distance can come out negative, so a triangle behind the ray origin is rejected
		// here.
		_dist = Vector3.Dot(edge2, qvec) / det;
		
		if (_dist < 0) return false;

		return true;
	}
	
	#endregion
}
