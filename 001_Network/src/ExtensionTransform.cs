using UnityEngine;

public static class ExtensionTransform
{
	/// <summary>
	/// The world-space bounds of a rect given in this transform's local space.
	/// </summary>
	public static Rect TransformRect(this Transform _Transform, Rect _Rect)
	{
		return _Rect.TransformRect(_Transform);
	}
}
