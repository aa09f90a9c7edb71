using UnityEngine;

public static partial class ExtensionTransform
{
	/// <summary>
	/// The ray in the transform's local space.
	/// </summary>
	public static Ray InverseTransformRay(this Transform _Transform, Ray _Ray)
	{
		return new Ray(_Transform.InverseTransformPoint(_Ray.origin), _Transform.InverseTransformDirection(_Ray.direction));
	}

	/// <summary>
	/// The first descendant with the name, searched depth first; null when there is none.
	/// </summary>
	public static Transform Search(this Transform _Transform, string _Name)
	{
		foreach (Transform child in _Transform)
		{
			if (child.name == _Name)
				return child;
			Transform found = child.Search(_Name);
			if (found != null)
				return found;
		}
		return null;
	}

	/// <summary>
	/// Places the transform where the world matrix puts it: position, rotation and scale.
	/// </summary>
	public static void FromMatrix4x4(this Transform _Transform, Matrix4x4 _Matrix)
	{
		_Transform.position = _Matrix.GetPosition();
		_Transform.rotation = _Matrix.GetRotation();
		_Transform.localScale = _Matrix.GetScale();
	}

	/// <summary>
	/// The transform's pose as a matrix: world position and rotation, local scale (what
	/// FromMatrix4x4 puts back).
	/// </summary>
	public static Matrix4x4 GetMatrix(this Transform _Transform)
	{
		return Matrix4x4.TRS(_Transform.position, _Transform.rotation, _Transform.localScale);
	}
}
