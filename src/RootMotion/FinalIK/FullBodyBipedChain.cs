using UnityEngine;

namespace RootMotion.FinalIK {
	// Chains available in FullBodyBipedIK
	[System.Serializable]
	public enum FullBodyBipedChain {
		/// <summary>
		/// Serialized as integers, so reordering chains changes saved values.
		/// </summary>
		LeftArm, RightArm, LeftLeg, RightLeg
	}
}
