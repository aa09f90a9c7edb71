/*
 * One textured quad: a rectangle, four corner UVs, a color mask, extra per-vertex data, an
 * optional rotation about a pivot, and a free-form metadata string. CharacterPosition reads a
 * leading integer from that string.
 */
using System;
using UnityEngine;

public class UIQuad {
	public UIQuad(Rect _Position, Vector2 _ExtData, Vector2 _TopLeftUV, Vector2 _TopRightUV, Vector2 _BottomRightUV, Vector2 _BottomLeftUV, Color _ColorMask, System.Nullable<Quaternion> _Rotation = null, System.Nullable<Vector2> _Pivot = null, string _MetaData = null) {
		Position = _Position;
		ExtData = _ExtData;
		MetaData = _MetaData;
		ColorMask = _ColorMask;
		TopLeftUV = _TopLeftUV;
		TopRightUV = _TopRightUV;
		BottomRightUV = _BottomRightUV;
		BottomLeftUV = _BottomLeftUV;
		Rotation = _Rotation;
		// A missing pivot becomes (0, 0).
		Pivot = _Pivot != null ? _Pivot.Value : Vector2.zero;
	}

	public Rect Position { get; set; }
	public string MetaData { get; set; }
	public Vector2 ExtData { get; private set; }
	public Color ColorMask { get; private set; }
	public Vector2 TopLeftUV { get; private set; }
	public Vector2 TopRightUV { get; private set; }
	public Vector2 BottomRightUV { get; private set; }
	public Vector2 BottomLeftUV { get; private set; }
	public Quaternion? Rotation { get; private set; }
	public Vector2 Pivot { get; private set; }

	public int? CharacterPosition() {
		int result;
		// Parses the text before the first space: "12 foo" gives 12 and "x 3" gives null. MetaData
		// must be non-null, since Split is called on it.
		if (!int.TryParse(MetaData.Split(' ')[0], out result))
			return new int?();
		return result;
	}
}
