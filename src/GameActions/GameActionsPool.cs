using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameActions
{
	/// <summary>
	/// Runs its actions one after another, the head one each frame. An action that a running
	/// action adds (from its Start, Update or LateUpdate) is queued right after it, in the order
	/// added, so an action's follow-up steps run before anything queued later; other additions go
	/// to the end of the queue.
	/// </summary>
	public class GameActionsPool : MonoBehaviour
	{
		private readonly List<GameAction> m_Actions = new List<GameAction>();

		/// <summary>
		/// Where an action added now is inserted; -1 appends.
		/// </summary>
		private int m_InsertIndex = -1;

		/// <summary>
		/// The action at the head of the queue, running or about to start; null when empty.
		/// </summary>
		public GameAction Current
		{
			get { return m_Actions.Count > 0 ? m_Actions[0] : null; }
		}

		public bool IsEmpty
		{
			get { return m_Actions.Count == 0; }
		}

		public void Add(GameAction _Action)
		{
			_Action.Pool = this;
			if (m_InsertIndex >= 0)
				m_Actions.Insert(m_InsertIndex++, _Action);
			else
				m_Actions.Add(_Action);
		}

		/// <summary>
		/// Drops every queued action; the running one is aborted.
		/// </summary>
		public void Reset()
		{
			GameAction current = Current;
			m_Actions.Clear();
			m_InsertIndex = -1;

			if (current != null && current.IsStarted && !current.IsFinished)
				current.Abort();
		}

		/// <summary>
		/// Drops every action without calling any of them again, as when the owner is recycled.
		/// </summary>
		public void Clear()
		{
			m_Actions.Clear();
			m_InsertIndex = -1;
		}

		private void Update()
		{
			while (m_Actions.Count > 0)
			{
				GameAction action = m_Actions[0];
				if (!action.IsStarted)
				{
					action.IsStarted = true;
					RunHead(action, action.Start);
				}
				else if (!action.IsFinished)
				{
					RunHead(action, action.Update);
				}

				// A reset from inside the action has already dropped it.
				if (m_Actions.Count == 0 || m_Actions[0] != action)
					continue;

				if (!action.IsFinished)
					break;

				m_Actions.RemoveAt(0);
				action.Stop();
			}
		}

		private void LateUpdate()
		{
			GameAction action = Current;
			if (action != null && action.IsStarted && !action.IsFinished)
				RunHead(action, action.LateUpdate);
		}

		private void RunHead(GameAction _Action, Action _Step)
		{
			m_InsertIndex = 1;
			try
			{
				_Step();
			}
			finally
			{
				m_InsertIndex = -1;
			}
		}
	}
}
