// Stand-in for the FinalIK full-body biped solver (RootMotion.FinalIK.FullBodyBipedIK): the IK
// solver is not rebuilt, so solving leaves the bones where the animation put them.
using UnityEngine;

namespace RootMotion.FinalIK
{
	public class FullBodyBipedIK : MonoBehaviour
	{
		public void Solve()
		{
		}
	}
}
