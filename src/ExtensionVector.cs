/*
 * Each helper returns a new vector; Vector2 and Vector3 are structs passed by value, so the
 * caller's vector is unchanged and the result must be assigned back, as in pos = pos.SetY(0f).
 */
using UnityEngine;

/// <summary>
/// Copies of a vector with one part replaced.
/// </summary>
public static class ExtensionVector
{
	public static Vector3 SetX(this Vector3 _Vector, float _X)
	{
		return new Vector3(_X, _Vector.y, _Vector.z);
	}

	public static Vector3 SetY(this Vector3 _Vector, float _Y)
	{
		return new Vector3(_Vector.x, _Y, _Vector.z);
	}

	public static Vector3 SetZ(this Vector3 _Vector, float _Z)
	{
		return new Vector3(_Vector.x, _Vector.y, _Z);
	}

	/// <summary>
	/// Keeps z: (1, 2, 3).SetXY((5, 6)) gives (5, 6, 3).
	/// </summary>
	public static Vector3 SetXY(this Vector3 _Vector, Vector2 _XY)
	{
		return new Vector3(_XY.x, _XY.y, _Vector.z);
	}

	public static Vector2 SetY(this Vector2 _Vector, float _Y)
	{
		return new Vector2(_Vector.x, _Y);
	}

	/// <summary>
	/// True when any one part is NaN; infinities do not count.
	/// </summary>
	public static bool IsNaN(this Vector3 _Vector)
	{
		return float.IsNaN(_Vector.x) || float.IsNaN(_Vector.y) || float.IsNaN(_Vector.z);
	}

	public static Vector3 ToVector3(this Vector2 _Vector, float _Z)
	{
		return new Vector3(_Vector.x, _Vector.y, _Z);
	}
}
