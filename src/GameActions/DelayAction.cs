using System;
using UnityEngine;

namespace GameActions
{
	/// <summary>
	/// Holds the queue for a time in seconds of game time; instant mode ends at once. OnFinish
	/// runs in Stop, when the delay has ended.
	/// </summary>
	public class DelayAction : GameAction
	{
		private readonly float m_Delay;
		private readonly bool m_Instant;
		private readonly Action m_OnFinish;
		private float m_EndTime;

		public DelayAction(float _Delay, bool _Instant = false, Action _OnFinish = null)
		{
			m_Delay = _Delay;
			m_Instant = _Instant;
			m_OnFinish = _OnFinish;
		}

		public override void Start()
		{
			m_EndTime = Time.time + m_Delay;
			if (m_Instant || m_Delay <= 0f)
				Pop();
		}

		public override void Update()
		{
			if (Time.time >= m_EndTime)
				Pop();
		}

		public override void Stop()
		{
			if (m_OnFinish != null)
				m_OnFinish();
		}

		public override void Abort()
		{
		}
	}
}
