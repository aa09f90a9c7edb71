/*
 * Serializable spline point with its tangent; Clone copies both vectors into a new node.
 */
using UnityEngine;

using System;

[Serializable]
public class SplineNode {
	public Vector3 Position;
	public Vector3 Tangent;
	public SplineNode Clone() {
		return new SplineNode { Position = Position, Tangent = Tangent };
	}
}
