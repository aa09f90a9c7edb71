using UnityEngine;

public static class ExtensionTextAnchor
{
	/// <summary>
	/// The anchor as a point of a unit rect, y down: UpperLeft (0, 0), MiddleCenter (0.5, 0.5),
	/// LowerRight (1, 1).
	/// </summary>
	public static Vector2 GetPivot(this TextAnchor _Anchor)
	{
		int index = (int)_Anchor;
		return new Vector2((index % 3) * 0.5f, (index / 3) * 0.5f);
	}
}
