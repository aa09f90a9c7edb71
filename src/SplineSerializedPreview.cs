/*
 * Draws a stored spline as editor gizmos: a white polyline of sampled points, with optional cubes
 * at each point, and blue tangent lines when the object is selected. Instantiate creates a game
 * object, adds this component and hands it the spline data. Both gizmo passes draw in the object's
 * local space.
 */
using UnityEngine;

using System.Collections.Generic;

public class SplineSerializedPreview : MonoBehaviour {
	#region Inspector Variables

	[SerializeField] bool  m_ShowPoints;
	/// <summary>
	/// This field has no SerializeField, so it is not saved with the component and is set only
	/// through Instantiate.
	/// </summary>
	SplineSerialized m_SplineSerialized;
	[SerializeField] float m_Precision = 0.1f;

	#endregion // Inspector Variables

	#region Instantiate

	public static SplineSerializedPreview Instantiate(SplineSerialized _SplineSerialized, string _ID) {
		var gObj = new GameObject(_ID);
		var splinePreview = gObj.AddComponent<SplineSerializedPreview>();
		splinePreview.Init(_SplineSerialized);

		return splinePreview;
	}
	#endregion // Instantiate

	#region Properties

	public SplineSerialized SplineData { get { return m_SplineSerialized; } }

	#endregion // Properties

	#region SplinePreview Element

	void Init(SplineSerialized _SplineSerialized) {
		m_SplineSerialized = _SplineSerialized;
	}

	protected List<Vector3> SplinePoints() {
		if (m_SplineSerialized == null)
			return new List<Vector3>();
		// Builds a fresh spline and passes it with m_Precision to SplineUtility.FromTo on every
		// call, so each gizmo redraw resamples the curve.
		return SplineUtility.FromTo(m_SplineSerialized.GetSpline(), m_Precision);
	}
	#endregion // SplinePreview Element

	#region MonoBehaviour

	void OnDrawGizmos() {
		if (m_SplineSerialized == null)
			return;
		Gizmos.matrix = transform.localToWorldMatrix;
		var points = SplinePoints();
		// The last point gets no cube, because cubes are drawn only at the start of each line.
		for (var i = 0; i < points.Count - 1; ++i) {
			Gizmos.color = Color.white;
			Gizmos.DrawLine(points[i], points[i + 1]);
			if (m_ShowPoints)
				Gizmos.DrawCube(points[i], 5 * Vector3.one);
		}
	}

	void OnDrawGizmosSelected() {
		if (m_SplineSerialized == null)
			return;

		Gizmos.color = Color.blue;
		Gizmos.matrix = transform.localToWorldMatrix;
		foreach (var node in m_SplineSerialized.Nodes)
			Gizmos.DrawLine(node.Position, node.Position + node.Tangent);
	}
	#endregion // MonoBehaviour
}
