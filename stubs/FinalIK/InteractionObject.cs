// Stand-in for the FinalIK interaction target (RootMotion.FinalIK.InteractionObject): the IK
// solver is not here, so the object only keeps its fade time, weight curves and multipliers.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
	public class InteractionObject : MonoBehaviour
	{
		[Serializable]
		public class WeightCurve
		{
			public enum Type
			{
				PositionWeight,
				RotationWeight,
				PositionOffsetX,
				PositionOffsetY,
				PositionOffsetZ,
				Pull,
				Reach,
				RotateBoneWeight,
				Push,
				PushParent,
				PoserWeight
			}

			public Type type;
			public AnimationCurve curve;
		}

		[Serializable]
		public class Multiplier
		{
			public WeightCurve.Type curve;
			public float multiplier = 1f;
			public WeightCurve.Type result;
		}

		public float FadeInTime;
		public bool NormalInterpolation;
		public float CommonWeight = 1f;
		public WeightCurve[] weightCurves = new WeightCurve[0];
		public Multiplier[] multipliers = new Multiplier[0];

		/// <summary>
		/// The solver would read the curves again here; with no solver there is nothing to set up.
		/// </summary>
		public void Initiate()
		{
		}
	}
}
