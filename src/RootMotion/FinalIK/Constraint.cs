namespace RootMotion.FinalIK
{
	using System;
	using UnityEngine;
	

	/// <summary>
	/// Used for blocking the movement and/or rotation of a Transform from Animation by overwriting its position/rotation values in LateUpdate.
	/// </summary>
	[Serializable] public abstract class Constraint
	{
		
		/// <summary>
		/// Nothing is done while this is null; see isValid.
		/// </summary>
		public Transform transform; // The animated transform
		/// <summary>
		/// 0 or less disables the constraint; 1 fully replaces the animated value.
		/// </summary>
		public float weight; // The weight of stabilization

		/// <summary>
		/// Updates the constraint.
		/// </summary>
		public abstract void UpdateConstraint();

		/// <summary>
		/// If  is valid - has a transform assigned.
		/// </summary>
		public bool isValid
		{
			get
			{
				return transform != null;
			}
		}
	}

	/// <summary>
	/// Overwrites the cached position of the Transform to lerp with specified weight in LateUpdate.
	/// </summary>
	[Serializable] public class ConstraintPosition: Constraint
	{
		/// <summary>
		/// The position in world space
		/// </summary>
		public Vector3 position; 

		public ConstraintPosition() {}
		public ConstraintPosition(Transform transform)
		{
			this.transform = transform;
		}
		
		/// <summary>
		/// Overwrite the position of the Transform with cached position weighted by  (if > 0)
		/// </summary>
		public override void UpdateConstraint()
		{
			if (weight <= 0f) return;
			if (!isValid) return;

			// Weights above 1 extrapolate past the cached position, since Vector3.Lerp clamps its
			// factor to 0..1.
			transform.position = Vector3.Lerp(transform.position, position, weight);
		}
	}

	/// <summary>
	/// Overwrites the cached rotation of the Transform to lerp with specified weight in LateUpdate.
	/// </summary>
	[Serializable] public class ConstraintRotation: Constraint
	{
		/// <summary>
		/// The rotation in world space
		/// </summary>
		public Quaternion rotation; 

		public ConstraintRotation() {}
		public ConstraintRotation(Transform transform)
		{
			this.transform = transform;
		}

		/// <summary>
		/// Overwrite the rotation of the Transform with cached rotation weighted by  (if > 0)
		/// </summary>
		public override void UpdateConstraint()
		{
			if (weight <= 0f) return;
			if (!isValid) return;

			// Slerp clamps weight to 0..1, so 1 fully snaps to the cached rotation.
			transform.rotation = Quaternion.Slerp(transform.rotation, rotation, weight);
		}
	}
}
