// Stand-in for the FinalIK interaction system (RootMotion.FinalIK.InteractionSystem): no IK is
// solved; it keeps which interaction object each effector holds and calls its OnUpdate listeners
// on each UpdateIK.
using System;
using System.Collections.Generic;

namespace RootMotion.FinalIK
{
	public class InteractionSystem : UnityEngine.MonoBehaviour
	{
		public float fadeInTime = 0.3f;

		public event Action OnUpdate;

		private Dictionary<FullBodyBipedEffector, InteractionObject> m_Interactions = new Dictionary<FullBodyBipedEffector, InteractionObject>();

		public bool StartInteraction(FullBodyBipedEffector _Effector, InteractionObject _Target, bool _Interrupt)
		{
			if (_Target == null || (!_Interrupt && m_Interactions.ContainsKey(_Effector)))
			{
				return false;
			}
			m_Interactions[_Effector] = _Target;
			return true;
		}

		public bool StopInteraction(FullBodyBipedEffector _Effector)
		{
			return m_Interactions.Remove(_Effector);
		}

		/// <summary>
		/// _Time (seconds into the animator state) would place the solver on the objects' curves.
		/// </summary>
		public void UpdateIK(float _Time)
		{
			if (OnUpdate != null)
			{
				OnUpdate();
			}
		}
	}
}
