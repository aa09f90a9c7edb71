/*
 * A width-and-height value that converts implicitly to and from Vector2, scales by a float and
 * compares by exact float equality.
 */
using System;
using UnityEngine;

/// <summary>
/// A width and height in UI units.
/// </summary>
[Serializable]
public struct UISize
{
	public static readonly UISize Zero = new UISize(0f, 0f);

	public float width;
	public float height;

	public UISize(float _Width, float _Height)
	{
		width	= _Width;
		height	= _Height;
	}

	/// <summary>
	/// Width over height.
	/// </summary>
	public float Aspect
	{
		// Float division never throws: a zero height gives infinity, or NaN when the width is also
		// zero; 16 by 9 gives about 1.78.
		get { return width / height; }
	}

	public static implicit operator UISize(Vector2 _Size)
	{
		return new UISize(_Size.x, _Size.y);
	}

	public static implicit operator Vector2(UISize _Size)
	{
		return new Vector2(_Size.width, _Size.height);
	}

	public static UISize operator *(UISize _Size, float _Scale)
	{
		return new UISize(_Size.width * _Scale, _Size.height * _Scale);
	}

	public static bool operator ==(UISize _A, UISize _B)
	{
		// Exact comparison, so sizes reached by different arithmetic may differ in the last bit
		// and count as unequal.
		return _A.width == _B.width && _A.height == _B.height;
	}

	public static bool operator !=(UISize _A, UISize _B)
	{
		return !(_A == _B);
	}

	public static UISize operator /(UISize _Size, float _Divisor)
	{
		return new UISize(_Size.width / _Divisor, _Size.height / _Divisor);
	}

	public override bool Equals(object _Object)
	{
		return _Object is UISize && this == (UISize)_Object;
	}

	public override int GetHashCode()
	{
		// Shifting the height's hash makes swapped sizes such as (3, 4) and (4, 3) usually hash
		// differently.
		return width.GetHashCode() ^ (height.GetHashCode() << 2);
	}

	public override string ToString()
	{
		return string.Format("UISize({0}, {1})", width, height);
	}
}
