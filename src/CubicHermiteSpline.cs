/*
 * Evaluates a piecewise cubic Hermite curve through points with given tangents, splitting the
 * phase evenly among the segments between consecutive points. Get picks the segment and its local
 * parameter, then blends that segment's end points and tangents with the Hermite basis.
 */
using UnityEngine;

//http://en.wikipedia.org/wiki/Cubic_Hermite_spline
public class CubicHermiteSpline : ISpline3 {
	readonly Vector3[] m_Points;
	readonly Vector3[] m_Tangents;

	/// <summary>
	/// Points and tangents are paired by index, so the tangent array needs at least as many entries
	/// as the point array.
	/// </summary>
	public CubicHermiteSpline(Vector3[] _Points, Vector3[] _Tangents) {
		m_Points = _Points;
		m_Tangents = _Tangents;
	}

	public Vector3 Get(float _Phase) {
		if (m_Points.Length == 0)
			return Vector3.zero;

		if (m_Points.Length == 1)
			return m_Points[0];

		var internalParam = 0f;
		var segment = GetSegment(_Phase, out internalParam);
		return Get(internalParam, segment);
	}

	int GetSegment(float _Phase, out float _T) {
		// With 5 points, phase 0.8 gives 3.2, which is segment 3 with local t 0.2; phase 1 gives
		// 4, clamped to segment 3 with local t 1.
		var segment = (int)(_Phase * (m_Points.Length - 1));
		segment = Mathf.Min(segment, m_Points.Length - 2);
		_T = _Phase * (m_Points.Length - 1) - segment;

		return segment;
	}

	Vector3 Get(float _T, int _Segment) {
		return Get(m_Points[_Segment], m_Tangents[_Segment], m_Points[_Segment + 1], m_Tangents[_Segment + 1], _T);
	}

	Vector3 Get(Vector3 _P1, Vector3 _T1, Vector3 _P2, Vector3 _T2, float _T) {
		var tt = _T * _T;
		var ttt = _T * _T * _T;
		return (2 * ttt - 3 * tt + 1) * _P1
			+ (ttt - 2 * tt + _T) * _T1
			+ (-2 * ttt + 3 * tt) * _P2
			+ (ttt - tt) * _T2;
	}
}
