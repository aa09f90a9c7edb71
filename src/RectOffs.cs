using System;
using UnityEngine;

/// <summary>
/// Float offsets of a rect's four sides, in the rect's own axes: Add moves xMin by left, xMax by
/// right, yMin by top and yMax by bottom, so (-5, 5, -5, 5) widens a rect by 5 on every side.
/// </summary>
[Serializable]
public struct RectOffs
{
	public static readonly RectOffs zero = new RectOffs(0f, 0f, 0f, 0f);

	public float left;
	public float right;
	public float top;
	public float bottom;

	public RectOffs(float _Left, float _Right, float _Top, float _Bottom)
	{
		left	= _Left;
		right	= _Right;
		top		= _Top;
		bottom	= _Bottom;
	}

	public RectOffs(float _Left, float _Right) : this(_Left, _Right, 0f, 0f)
	{
	}

	public static bool operator ==(RectOffs _A, RectOffs _B)
	{
		return _A.left == _B.left && _A.right == _B.right && _A.top == _B.top && _A.bottom == _B.bottom;
	}

	public static bool operator !=(RectOffs _A, RectOffs _B)
	{
		return !(_A == _B);
	}

	public override bool Equals(object _Other)
	{
		return _Other is RectOffs && this == (RectOffs)_Other;
	}

	public override int GetHashCode()
	{
		return left.GetHashCode() ^ (right.GetHashCode() << 2) ^ (top.GetHashCode() >> 2) ^ (bottom.GetHashCode() << 1);
	}

	public float Horizontal
	{
		get { return left + right; }
	}

	public float Vertical
	{
		get { return top + bottom; }
	}

	public Rect Add(Rect _Rect)
	{
		return Rect.MinMaxRect(_Rect.xMin + left, _Rect.yMin + top, _Rect.xMax + right, _Rect.yMax + bottom);
	}

	public Rect Remove(Rect _Rect)
	{
		return Rect.MinMaxRect(_Rect.xMin - left, _Rect.yMin - top, _Rect.xMax - right, _Rect.yMax - bottom);
	}

	/// <summary>
	/// The offsets that widen a rect as far as either of the two does on each side.
	/// </summary>
	public RectOffs EnlargeAround(RectOffs _Other)
	{
		return new RectOffs(Mathf.Min(left, _Other.left), Mathf.Max(right, _Other.right), Mathf.Min(top, _Other.top), Mathf.Max(bottom, _Other.bottom));
	}

	public override string ToString()
	{
		return string.Format("RectOffs(l:{0}, r:{1}, t:{2}, b:{3})", left, right, top, bottom);
	}
}
