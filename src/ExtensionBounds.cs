/*
 * Adds a Bounds check that is true only when the x, y and z sizes are all strictly positive.
 */
using UnityEngine;

public static class ExtensionBounds
{
	public static bool IsValid(this Bounds _Bounds)
	{
		return _Bounds.size.x > 0 && _Bounds.size.y > 0 && _Bounds.size.z > 0;
	}
}
