using UnityEngine;

public static class ExtensionRect
{
	public static bool IsNaN(this Rect _Rect)
	{
		return float.IsNaN(_Rect.x) || float.IsNaN(_Rect.y) || float.IsNaN(_Rect.width) || float.IsNaN(_Rect.height);
	}

	/// <summary>
	/// A rect with a negative or infinite side, or an infinite corner.
	/// </summary>
	public static bool IsInvalid(this Rect _Rect)
	{
		return _Rect.width < 0f || _Rect.height < 0f || float.IsInfinity(_Rect.x) || float.IsInfinity(_Rect.y) || float.IsInfinity(_Rect.width) || float.IsInfinity(_Rect.height);
	}

	public static bool ApproximatelyEquals(Rect _A, Rect _B)
	{
		return Mathf.Approximately(_A.x, _B.x) && Mathf.Approximately(_A.y, _B.y) && Mathf.Approximately(_A.width, _B.width) && Mathf.Approximately(_A.height, _B.height);
	}

	/// <summary>
	/// (x, y, width, height), the layout shaders take a rect in.
	/// </summary>
	public static Vector4 ToVector4(this Rect _Rect)
	{
		return new Vector4(_Rect.x, _Rect.y, _Rect.width, _Rect.height);
	}

	/// <summary>
	/// The world-space bounds of a rect given in the transform's local space.
	/// </summary>
	public static Rect TransformRect(this Rect _Rect, Transform _Transform)
	{
		Vector3 a = _Transform.TransformPoint(new Vector3(_Rect.xMin, _Rect.yMin, 0f));
		Vector3 b = _Transform.TransformPoint(new Vector3(_Rect.xMax, _Rect.yMin, 0f));
		Vector3 c = _Transform.TransformPoint(new Vector3(_Rect.xMin, _Rect.yMax, 0f));
		Vector3 d = _Transform.TransformPoint(new Vector3(_Rect.xMax, _Rect.yMax, 0f));

		return Rect.MinMaxRect(
			Mathf.Min(Mathf.Min(a.x, b.x), Mathf.Min(c.x, d.x)),
			Mathf.Min(Mathf.Min(a.y, b.y), Mathf.Min(c.y, d.y)),
			Mathf.Max(Mathf.Max(a.x, b.x), Mathf.Max(c.x, d.x)),
			Mathf.Max(Mathf.Max(a.y, b.y), Mathf.Max(c.y, d.y)));
	}

	/// <summary>
	/// The same rect moved down by an amount (up for a negative one).
	/// </summary>
	public static Rect AddY(this Rect _Rect, float _Amount)
	{
		return new Rect(_Rect.x, _Rect.y + _Amount, _Rect.width, _Rect.height);
	}

	/// <summary>
	/// The middle of the top edge (the edge at yMin, as in the UI's layouts).
	/// </summary>
	public static Vector2 GetTopCenterPoint(this Rect _Rect)
	{
		return new Vector2(_Rect.center.x, _Rect.yMin);
	}

	public static Vector2 GetMin(this Rect _Rect)
	{
		return new Vector2(_Rect.xMin, _Rect.yMin);
	}

	public static Vector2 GetSize(this Rect _Rect)
	{
		return new Vector2(_Rect.width, _Rect.height);
	}

	/// <summary>
	/// One over each side, 0 for a side of no length.
	/// </summary>
	public static Vector2 GetSafeInvSize(this Rect _Rect)
	{
		return new Vector2(Mathf.Approximately(_Rect.width, 0f) ? 0f : 1f / _Rect.width, Mathf.Approximately(_Rect.height, 0f) ? 0f : 1f / _Rect.height);
	}

	/// <summary>
	/// Position and size multiplied by a factor (a layout drawn at one size placed at another).
	/// </summary>
	public static Rect Scale(this Rect _Rect, float _Factor)
	{
		return new Rect(_Rect.x * _Factor, _Rect.y * _Factor, _Rect.width * _Factor, _Rect.height * _Factor);
	}

	public static Rect AddXY(this Rect _Rect, float _X, float _Y)
	{
		return new Rect(_Rect.x + _X, _Rect.y + _Y, _Rect.width, _Rect.height);
	}

	/// <summary>
	/// The same rect moved to a top edge, its size kept.
	/// </summary>
	public static Rect SetY(this Rect _Rect, float _Y)
	{
		return new Rect(_Rect.x, _Y, _Rect.width, _Rect.height);
	}
}
