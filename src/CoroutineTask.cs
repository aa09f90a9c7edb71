/*
 * Wraps an IEnumerator so a callback can run before and after each step and when it ends, and
 * exposes whether the last step reported more work.
 */
using System;
using System.Collections;

public class CoroutineTask : IEnumerator
{
	private readonly IEnumerator m_Coroutine;

	private readonly Action m_OnFinish;

	private readonly Action m_OnBeforeMoveNext;

	private readonly Action m_OnAfterMoveNext;

	public CoroutineTask(IEnumerator _Coroutine, Action _OnFinish = null, Action _OnBeforeMoveNext = null, Action _OnAfterMoveNext = null)
	{
		this.m_Coroutine = _Coroutine;
		this.m_OnFinish = _OnFinish;
		this.m_OnBeforeMoveNext = _OnBeforeMoveNext;
		this.m_OnAfterMoveNext = _OnAfterMoveNext;
	}

	/// <summary>
	/// False until the first MoveNext and after the wrapped coroutine ends.
	/// </summary>
	public bool IsRunning { get; private set; }

	public bool MoveNext()
	{
		if (this.m_OnBeforeMoveNext != null)
		{
			this.m_OnBeforeMoveNext();
		}
		this.IsRunning = this.m_Coroutine.MoveNext();
		if (this.m_OnAfterMoveNext != null)
		{
			this.m_OnAfterMoveNext();
		}
		// The finish callback runs on every call whose step returns false, after the after-step
		// callback.
		if (!this.IsRunning && this.m_OnFinish != null)
		{
			this.m_OnFinish();
		}
		return this.IsRunning;
	}

	public void Reset()
	{
		this.IsRunning = false;
		this.m_Coroutine.Reset();
	}

	public object Current
	{
		get
		{
			return this.m_Coroutine.Current;
		}
	}

	/// <summary>
	/// Only clears the flag; the wrapped enumerator is left as it is, and the next MoveNext sets
	/// the flag again.
	/// </summary>
	public void Stop()
	{
		this.IsRunning = false;
	}
}
