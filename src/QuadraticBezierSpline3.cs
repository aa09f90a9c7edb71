/*
 * Evaluates a quadratic Bezier curve from _P1 to _P2, pulled toward the control point, with the
 * phase clamped to 0..1.
 */
using UnityEngine;

public class QuadraticBezierSpline3 : ISpline3 {
	readonly Vector3 m_P1;
	readonly Vector3 m_CP1;
	readonly Vector3 m_P2;

	public QuadraticBezierSpline3(Vector3 _P1, Vector3 _CP1, Vector3 _P2) {
		m_P1 = _P1;
		m_CP1 = _CP1;
		m_P2 = _P2;
	}

	public Vector3 Get(float _Phase) {
		var t = Mathf.Clamp01(_Phase);
		return (1 - t) * (1 - t) * m_P1 + 2 * (1 - t) * t * m_CP1 + t * t * m_P2;
	}
}
