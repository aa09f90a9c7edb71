using UnityEngine;

namespace GameActions
{
	/// <summary>
	/// One step of an animation queue. The owning GameActionsPool calls Start when the action
	/// reaches the head of the queue, then Update (and LateUpdate) each frame until the action
	/// calls Pop; the pool then calls Stop and starts the next action. Abort replaces Stop when
	/// the pool is reset while the action runs.
	/// </summary>
	public abstract class GameAction
	{
		/// <summary>
		/// The pool the action was added to; actions add their follow-up steps to it.
		/// </summary>
		public GameActionsPool Pool { get; internal set; }

		public bool IsStarted { get; internal set; }

		public bool IsFinished { get; private set; }

		public abstract void Start();

		public abstract void Update();

		public virtual void LateUpdate()
		{
		}

		public abstract void Stop();

		public abstract void Abort();

		/// <summary>
		/// Ends the action; the pool stops it and moves on in the same frame.
		/// </summary>
		public void Pop()
		{
			IsFinished = true;
		}
	}
}
