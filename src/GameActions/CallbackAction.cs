using System;

namespace GameActions
{
	/// <summary>
	/// Calls its callback when it reaches the head of the queue and ends at once.
	/// </summary>
	public class CallbackAction : GameAction
	{
		private readonly Action m_Callback;

		public CallbackAction(Action _Callback)
		{
			m_Callback = _Callback;
		}

		public override void Start()
		{
			if (m_Callback != null)
				m_Callback();

			Pop();
		}

		public override void Update()
		{
		}

		public override void Stop()
		{
		}

		public override void Abort()
		{
		}
	}
}
