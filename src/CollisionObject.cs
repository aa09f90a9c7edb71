/*
 * Base for raycast targets that supply bounds and a hit test; Awake logs the object's name when no
 * CollisionGroup is on it or a parent.
 */
using UnityEngine;

public abstract class CollisionObject : MonoBehaviour
{
	public abstract Bounds GetBounds(Matrix4x4 _Space);
	
	public abstract CollisionManager.HitInfo Hit(Ray _Ray, int _RequestID);
	
	private void Awake()
	{
		if (GetComponentInParent<CollisionGroup>() == null)
		{
			Debug.LogError(name);
		}
	}
}
