using UnityEngine;

/// <summary>
/// Reads the translation, rotation and scale back out of a transform matrix.
/// </summary>
public static class ExtensionMatrix4x4
{
	public static Vector3 GetPosition(this Matrix4x4 _Matrix)
	{
		return _Matrix.GetColumn(3);
	}

	public static Quaternion GetRotation(this Matrix4x4 _Matrix)
	{
		return Quaternion.LookRotation(_Matrix.GetColumn(2), _Matrix.GetColumn(1));
	}

	public static Vector3 GetScale(this Matrix4x4 _Matrix)
	{
		return new Vector3(((Vector3)_Matrix.GetColumn(0)).magnitude, ((Vector3)_Matrix.GetColumn(1)).magnitude, ((Vector3)_Matrix.GetColumn(2)).magnitude);
	}
}
