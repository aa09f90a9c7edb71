using UnityEngine;

public static partial class ExtensionTransform
{
	/// <summary>
	/// The world-space bounds of a rect given in this transform's local space.
	/// </summary>
	public static Rect TransformRect(this Transform _Transform, Rect _Rect)
	{
		return _Rect.TransformRect(_Transform);
	}

	/// <summary>
	/// The local-space bounds of a rect given in world space: the way back of TransformRect.
	/// </summary>
	public static Rect InverseTransformRect(this Transform _Transform, Rect _Rect)
	{
		Vector3 a = _Transform.InverseTransformPoint(new Vector3(_Rect.xMin, _Rect.yMin, 0f));
		Vector3 b = _Transform.InverseTransformPoint(new Vector3(_Rect.xMax, _Rect.yMax, 0f));
		Vector3 c = _Transform.InverseTransformPoint(new Vector3(_Rect.xMin, _Rect.yMax, 0f));
		Vector3 d = _Transform.InverseTransformPoint(new Vector3(_Rect.xMax, _Rect.yMin, 0f));

		return Rect.MinMaxRect(
			Mathf.Min(Mathf.Min(a.x, b.x), Mathf.Min(c.x, d.x)),
			Mathf.Min(Mathf.Min(a.y, b.y), Mathf.Min(c.y, d.y)),
			Mathf.Max(Mathf.Max(a.x, b.x), Mathf.Max(c.x, d.x)),
			Mathf.Max(Mathf.Max(a.y, b.y), Mathf.Max(c.y, d.y)));
	}

	/// <summary>
	/// The world-space box holding a box given in this transform's local space.
	/// </summary>
	public static Bounds TransformBounds(this Transform _Transform, Bounds _Bounds)
	{
		return TransformBounds(_Transform, _Bounds, Matrix4x4.identity);
	}

	/// <summary>
	/// The box, in the space the matrix maps world points into, holding a local box.
	/// </summary>
	public static Bounds TransformBounds(this Transform _Transform, Bounds _Bounds, Matrix4x4 _Space)
	{
		Matrix4x4 matrix = _Space * _Transform.localToWorldMatrix;
		Vector3 min = _Bounds.min;
		Vector3 max = _Bounds.max;

		Bounds result = new Bounds(matrix.MultiplyPoint(min), Vector3.zero);
		for (int i = 1; i < 8; i++)
		{
			result.Encapsulate(matrix.MultiplyPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
		}
		return result;
	}
}
