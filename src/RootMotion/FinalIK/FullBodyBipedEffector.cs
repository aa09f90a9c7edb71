using UnityEngine;

namespace RootMotion.FinalIK {
	// All the effectors available in FullBodyBipedIK
	[System.Serializable]
	public enum FullBodyBipedEffector {
		/// <summary>
		/// Unity stores serialized enums as integers, so reordering members changes saved
		/// effectors.
		/// </summary>
		Body, LeftShoulder, RightShoulder, LeftThigh, RightThigh, LeftHand, RightHand, LeftFoot, RightFoot
	}
}
