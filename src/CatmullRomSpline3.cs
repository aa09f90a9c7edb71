/*
 * Evaluates a Catmull-Rom curve through a list of points, with knot spacing chosen by Kind. The
 * constructor builds the knots once from distances between neighbouring points. Get maps a phase
 * onto the knot range, finds the segment holding it and blends four neighbouring points by nested
 * linear interpolation. The curve runs from the second point to the second-to-last, so the end
 * points only shape it.
 */
using UnityEngine;

public class CatmullRomSpline3 : ISpline3 {
	public enum Kind {
		Standard,
		Centripetal,
		Chordal
	}

	readonly Vector3[] m_Points;
	readonly float[] m_Knots;

	public CatmullRomSpline3(Kind _Kind, params Vector3[] _Points) {
		m_Points = _Points;
		// Knot 0 stays 0, and each later knot adds a spacing to the previous one; for example,
		// Standard gives 0, 1, 2, 3.
		m_Knots = new float[m_Points.Length];

		for (var i = 1; i < m_Points.Length; i++)
			m_Knots[i] = GetKnot(m_Knots[i - 1], m_Points[i - 1], m_Points[i], _Kind);
	}

	public Vector3 Get(float _Phase) {
		// Fewer than four points cannot form a segment, so the origin is returned.
		if (m_Points.Length < 4)
			return Vector3.zero;

		var t = PhaseToT(_Phase);
		var segment = GetSegment(t);

		// Three levels of blending: the A values interpolate neighbouring point pairs, the B
		// values blend those, and the return line blends the B values, each weighted by where t
		// sits between knots. For Centripetal and Chordal, equal consecutive points give equal
		// knots and zero denominators.
		var A1 = (m_Knots[segment + 1] - t) / (m_Knots[segment + 1] - m_Knots[segment])
			* m_Points[segment] + (t - m_Knots[segment]) / (m_Knots[segment + 1] - m_Knots[segment]) * m_Points[segment + 1];
		var A2 = (m_Knots[segment + 2] - t) / (m_Knots[segment + 2] - m_Knots[segment + 1])
			* m_Points[segment + 1] + (t - m_Knots[segment + 1]) / (m_Knots[segment + 2] - m_Knots[segment + 1]) * m_Points[segment + 2];
		var A3 = (m_Knots[segment + 3] - t) / (m_Knots[segment + 3] - m_Knots[segment + 2])
			* m_Points[segment + 2] + (t - m_Knots[segment + 2]) / (m_Knots[segment + 3] - m_Knots[segment + 2]) * m_Points[segment + 3];

		var B1 = (m_Knots[segment + 2] - t) / (m_Knots[segment + 2] - m_Knots[segment]) * A1 + (t - m_Knots[segment]) / (m_Knots[segment + 2] - m_Knots[segment]) * A2;
		var B2 = (m_Knots[segment + 3] - t) / (m_Knots[segment + 3] - m_Knots[segment + 1]) * A2 + (t - m_Knots[segment + 1]) / (m_Knots[segment + 3] - m_Knots[segment + 1]) * A3;

		return (m_Knots[segment + 2] - t) / (m_Knots[segment + 2] - m_Knots[segment + 1]) * B1
			+ (t - m_Knots[segment + 1]) / (m_Knots[segment + 2] - m_Knots[segment + 1]) * B2;
	}

	float PhaseToT(float _Phase) {
		// Phase 0 maps to knot 1 and phase 1 to the second-to-last knot; with five Standard
		// points, phase 0.5 gives t = 1 + 0.5 * 2 = 2.
		return m_Knots[1] + Mathf.Clamp01(_Phase) * (m_Knots[m_Knots.Length - 2] - m_Knots[1]);
	}

	int GetSegment(float _T) {
		var segment = 0;
		// Scans forward while the segment's end knot (index segment + 2) lies below t, so a t
		// equal to a knot stays in the earlier segment.
		while (segment <= m_Knots.Length - 4 && m_Knots[segment + 2] < _T)
			++segment;

		return segment;
	}

	static float GetKnot(float t, Vector3 p0, Vector3 p1, Kind _CatmullRomSplineKind) {
		// Centripetal adds the square root of the distance, Chordal adds the distance itself, and
		// Standard adds a fixed 1.
		switch (_CatmullRomSplineKind) {
			case Kind.Centripetal:
				return t + Mathf.Sqrt(Vector3.Distance(p0, p1));
			case Kind.Chordal:
				return t + Vector3.Distance(p0, p1);
			default:
				return t + 1f;
		}
	}
}
