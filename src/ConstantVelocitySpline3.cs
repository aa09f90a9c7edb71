using UnityEngine;

//Adaptor, convert path to constant velocity path with reverse lookup table
public class ConstantVelocitySpline3 : ISpline3 {
	readonly ISpline3 m_Spline3;
	readonly PiecewiseLinearInverse m_Reparametrizer;

	/// <summary>
	/// More segments give a closer fit to the true arc length, at the cost of more sampling.
	/// </summary>
	public ConstantVelocitySpline3(ISpline3 _Spline3, int _SegmentsCount = 10) {
		m_Spline3 = _Spline3;
		m_Reparametrizer = PiecewiseLinearInverse.ArcLengthReparametrizer(m_Spline3, _SegmentsCount);
	}

	public float Length { get { return m_Reparametrizer.Length; } }

	public Vector3 Get(float _Phase) {
		return m_Spline3.Get(m_Reparametrizer.Get(_Phase));
	}
}
