/*
 * Settle moves the shared state out of Pending once and stores the result or message. The settling
 * method then runs its matching handler list through Run, and RunResolved runs the resolved
 * handlers and empties every list. The handler methods queue a callback while the state is
 * Pending; otherwise they run it at once if it matches the stored outcome, reading m_Result or
 * m_Message.
 */
using System;
using System.Collections.Generic;

namespace Promises
{
	/// <summary>
	/// The promise its owner settles: Success, Fail or Cancel. Only the first of them counts; the
	/// handlers of that outcome run in the order they were added, then the resolved handlers, each
	/// once. A handler that throws is logged and the others still run.
	/// </summary>
	public class Deferred<TSuccess> : Promise<TSuccess>
	{
		private enum State
		{
			Pending,
			Succeeded,
			Failed,
			Cancelled
		}

		/// <summary>
		/// Settle sets this before any handler runs. A handler added from inside a running handler
		/// is therefore run at once, not added to the list being iterated.
		/// </summary>
		private State m_State = State.Pending;
		private TSuccess m_Result;
		private string m_Message;

		private readonly List<Action<TSuccess>> m_SuccessCallbacks = new List<Action<TSuccess>>();
		private readonly List<Action<string>> m_FailCallbacks = new List<Action<string>>();
		private readonly List<Action<string>> m_CancelCallbacks = new List<Action<string>>();
		private readonly List<Action> m_ResolvedCallbacks = new List<Action>();

		public override bool IsResolved
		{
			get { return m_State != State.Pending; }
		}

		public bool IsSuccess
		{
			get { return m_State == State.Succeeded; }
		}

		#region Settling

		public void Success(TSuccess _Result)
		{
			// False when already settled: a second Success, Fail or Cancel does nothing, and the
			// first result stays.
			if (!Settle(State.Succeeded, _Result, null))
				return;

			foreach (Action<TSuccess> callback in m_SuccessCallbacks)
				Run(() => callback(_Result));
			RunResolved();
		}

		public void Success()
		{
			// Settles with default(TSuccess), for example null for a reference type or 0 for int.
			Success(default(TSuccess));
		}

		public void Fail(string _Error)
		{
			if (!Settle(State.Failed, default(TSuccess), _Error))
				return;

			RunAll(m_FailCallbacks, _Error);
			RunResolved();
		}

		public void Fail()
		{
			Fail(null);
		}

		public void Cancel(string _Reason)
		{
			if (!Settle(State.Cancelled, default(TSuccess), _Reason))
				return;

			RunAll(m_CancelCallbacks, _Reason);
			RunResolved();
		}

		public void Cancel()
		{
			Cancel(null);
		}

		#endregion

		#region Handlers

		public override Promise<TSuccess> OnSuccess(Action<TSuccess> _Callback)
		{
			if (m_State == State.Pending)
				m_SuccessCallbacks.Add(_Callback);
			else if (m_State == State.Succeeded)
				Run(() => _Callback(m_Result));
			return this;
		}

		public override Promise<TSuccess> OnSuccess(IEnumerable<Action<TSuccess>> _Callbacks)
		{
			foreach (Action<TSuccess> callback in _Callbacks)
				OnSuccess(callback);
			return this;
		}

		public override Promise OnSuccess(Action _Callback)
		{
			// Wraps the callback so it ignores the result; the object returned is this deferred.
			return OnSuccess(new Action<TSuccess>(_Result => _Callback()));
		}

		public override Promise OnFail(Action<string> _Callback)
		{
			return AddMessageCallback(m_FailCallbacks, State.Failed, _Callback);
		}

		public override Promise OnCancel(Action<string> _Callback)
		{
			return AddMessageCallback(m_CancelCallbacks, State.Cancelled, _Callback);
		}

		public override Promise OnResolved(Action _Callback)
		{
			if (m_State == State.Pending)
				m_ResolvedCallbacks.Add(_Callback);
			else
				Run(_Callback);
			return this;
		}

		public override Promise<TSuccess> OnResolved(IEnumerable<Action> _Callbacks)
		{
			foreach (Action callback in _Callbacks)
				OnResolved(callback);
			return this;
		}

		#endregion

		#region Private

		private bool Settle(State _State, TSuccess _Result, string _Message)
		{
			if (m_State != State.Pending)
				return false;

			m_State = _State;
			m_Result = _Result;
			m_Message = _Message;
			return true;
		}

		private Promise AddMessageCallback(List<Action<string>> _Callbacks, State _State, Action<string> _Callback)
		{
			if (m_State == State.Pending)
				_Callbacks.Add(_Callback);
			else if (m_State == _State)
				Run(() => _Callback(m_Message));
			return this;
		}

		private void RunAll(List<Action<string>> _Callbacks, string _Message)
		{
			foreach (Action<string> callback in _Callbacks)
				Run(() => callback(_Message));
		}

		/// <summary>
		/// The handler lists are emptied once they have run, so the closures they hold are freed.
		/// </summary>
		private void RunResolved()
		{
			foreach (Action callback in m_ResolvedCallbacks)
				Run(callback);

			// Once settled, nothing is added to these lists again, so clearing them loses no
			// handler.
			m_SuccessCallbacks.Clear();
			m_FailCallbacks.Clear();
			m_CancelCallbacks.Clear();
			m_ResolvedCallbacks.Clear();
		}

		private static void Run(Action _Callback)
		{
			try
			{
				_Callback();
			}
			catch (Exception e)
			{
				// Logs the full exception text and swallows it, so the loop calling Run goes on to
				// the next handler.
				Print.LogError(e.ToString());
			}
		}

		#endregion
	}
}
