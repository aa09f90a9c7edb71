using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameActions
{
	/// <summary>
	/// A game action that drives itself with coroutines, run on its pool's object. Stop and
	/// Abort end the coroutines still running, so subclasses call the base first and then put
	/// their objects in their final place.
	/// </summary>
	public abstract class GameActionExtended : GameAction
	{
		private readonly Dictionary<CoroutineTask, Coroutine> m_Coroutines = new Dictionary<CoroutineTask, Coroutine>();

		/// <summary>
		/// Starts the routine at once (it runs to its first yield before this returns); the task
		/// reports IsRunning until the routine ends or the action stops.
		/// </summary>
		protected CoroutineTask StartCoroutine(IEnumerator _Routine)
		{
			CoroutineTask task = null;
			task = new CoroutineTask(_Routine, () => m_Coroutines.Remove(task));
			m_Coroutines[task] = null;
			Coroutine coroutine = Pool.StartCoroutine(task);
			if (task.IsRunning)
				m_Coroutines[task] = coroutine;
			return task;
		}

		public override void Stop()
		{
			StopCoroutines();
		}

		public override void Abort()
		{
			StopCoroutines();
		}

		private void StopCoroutines()
		{
			foreach (KeyValuePair<CoroutineTask, Coroutine> pair in new List<KeyValuePair<CoroutineTask, Coroutine>>(m_Coroutines))
			{
				pair.Key.Stop();
				if (pair.Value != null && Pool != null)
					Pool.StopCoroutine(pair.Value);
			}
			m_Coroutines.Clear();
		}
	}
}
