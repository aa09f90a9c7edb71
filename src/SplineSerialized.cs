/*
 * Asset that stores spline nodes and builds a cubic Hermite spline from them, taking positions and
 * tangents in node order. Each GetSpline call creates a new spline from the current nodes.
 */
using UnityEngine;

using System.Linq;

public class SplineSerialized : ScriptableObject {
	#region Inspector Variables

	[SerializeField] SplineNode[] m_Nodes = new SplineNode[0];

	#endregion // Inspector Variables

	#region Properties

	public SplineNode[] Nodes { get { return m_Nodes; } set { m_Nodes = value; } }

	#endregion // Properties

	#region Operations

	public CubicHermiteSpline GetSpline() {
		return new CubicHermiteSpline(m_Nodes.Select(_N => _N.Position).ToArray(), m_Nodes.Select(_N => _N.Tangent).ToArray());
	}

	#endregion // Operations
}
