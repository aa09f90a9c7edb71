/*
 * Inverts a curve's arc length by sampling. Accumulated distances between evenly spaced samples
 * form a sorted table, and Get finds the phase at which a given fraction of that length is
 * reached, interpolating linearly inside the sample interval.
 */
using System;

 //Reverse lookup table for path length reparametrization
public class PiecewiseLinearInverse {
	readonly float[] m_Samples;

	PiecewiseLinearInverse(float[] _Samples) {
		m_Samples = _Samples;
	}

	public static PiecewiseLinearInverse ArcLengthReparametrizer(ISpline3 _Spline3, int _Segments) {
		// Samples the curve at _Segments + 1 evenly spaced phases; entry i holds the polyline
		// length up to phase i / _Segments.
		var samples = new float[_Segments + 1];

		samples[0] = 0f;
		var prevPoint = _Spline3.Get(0f);
		for (var i = 1; i < samples.Length; ++i) {
			var curPoint = _Spline3.Get(i / (float)_Segments);
			samples[i] = samples[i - 1] + UnityEngine.Vector3.Distance(prevPoint, curPoint);
			prevPoint = curPoint;
		}
		return new PiecewiseLinearInverse(samples);
	}

	public float Length { get { return m_Samples[m_Samples.Length - 1]; } }

	//Return sampled path phase for spline phase
	public float Get(float _Phase) {
		if (_Phase <= 0f)
			return 0f;
		if (_Phase >= 1f)
			return 1f;

		// Example: a table of 0, 2, 6 and phase 0.5 give length 3, segment 2, local t 0.25 and a
		// result of (1 + 0.25) / 2 = 0.625.
		var pathLen = _Phase * m_Samples[m_Samples.Length - 1];
		var segment = FindSegment(pathLen);

		var localT = (pathLen - m_Samples[segment - 1]) / (m_Samples[segment] - m_Samples[segment - 1]);
		return (segment - 1 + localT) / (m_Samples.Length - 1);
	}

	int FindSegment(float _Path) {
		var index = Array.BinarySearch(m_Samples, _Path);
		// An exact match returns its own index; a miss returns the complement, which is the index
		// of the first larger sample.
		return index > 0 ? index : ~index;
	}
}
