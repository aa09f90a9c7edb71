using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hit tests of a touch against 3D objects: the touch becomes the camera's line through the
/// screen point, a chip stack becomes a capsule around its chips.
/// </summary>
public static class IntersectionMathUtils
{
	/// <summary>
	/// The segment from A to B thickened by Radius.
	/// </summary>
	public struct Capsule
	{
		public Vector3 A;
		public Vector3 B;
		public float Radius;

		public Capsule(Vector3 _A, Vector3 _B, float _Radius)
		{
			A = _A;
			B = _B;
			Radius = _Radius;
		}
	}

	private const float DEFAULT_CHIP_RADIUS = 0.1f;

	public static Ray CameraLine(Camera _Camera, Vector3 _ScreenPoint)
	{
		return _Camera.ScreenPointToRay(_ScreenPoint);
	}

	/// <summary>
	/// A stack from its bottom chip to its top chip, as wide as its chips.
	/// </summary>
	public static Capsule Chips2Capsule(List<Chip> _Chips)
	{
		Vector3 bottom = _Chips[0].transform.position;
		Vector3 top = _Chips[_Chips.Count - 1].transform.position;
		Renderer renderer = _Chips[0].GetComponent<Renderer>();
		float radius = renderer != null ? Mathf.Max(renderer.bounds.extents.x, renderer.bounds.extents.z) : DEFAULT_CHIP_RADIUS;
		return new Capsule(bottom, top, radius);
	}

	/// <summary>
	/// The line (both ways from the ray's origin) passes within the capsule's radius of its
	/// segment.
	/// </summary>
	public static bool TestLineCapsuleIntersection(Ray _Line, Capsule _Capsule)
	{
		return LineSegmentDistance(_Line.origin, _Line.direction, _Capsule.A, _Capsule.B) <= _Capsule.Radius;
	}

	/// <summary>
	/// The shortest distance between the line P + t*D and the segment A..B.
	/// </summary>
	private static float LineSegmentDistance(Vector3 _P, Vector3 _D, Vector3 _A, Vector3 _B)
	{
		Vector3 u = _D.normalized;
		Vector3 v = _B - _A;
		Vector3 w = _P - _A;
		float b = Vector3.Dot(u, v);
		float c = Vector3.Dot(v, v);
		float d = Vector3.Dot(u, w);
		float e = Vector3.Dot(v, w);
		float denominator = c - b * b;

		// Along the segment, the parameter of the closest point to the line; a point segment or a
		// segment parallel to the line takes its start.
		float s = c > Mathf.Epsilon && denominator > Mathf.Epsilon ? Mathf.Clamp01((e - b * d) / denominator) : 0f;
		Vector3 onSegment = _A + v * s;
		Vector3 toSegment = onSegment - _P;
		Vector3 onLine = _P + u * Vector3.Dot(toSegment, u);
		return (onSegment - onLine).magnitude;
	}
}
