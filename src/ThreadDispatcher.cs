using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs queued actions on the main thread in Update. Calling BeginInvoke before any Awake throws
/// NullReferenceException.
/// </summary>
public class ThreadDispatcher : MonoBehaviour
{
	readonly Queue<Action> m_ActionQueue = new Queue<Action>();

	private static ThreadDispatcher Instance { get; set; }

	private void Awake() 
	{
		Instance = this;
	}

	public static void BeginInvoke(Action _Action)
	{
		lock (Instance.m_ActionQueue)
		{
			Instance.m_ActionQueue.Enqueue(_Action);
		}
	}

	public static void BeginInvoke<T>(Action<T> _Action, T _Arg)
	{
		BeginInvoke(() => _Action(_Arg));
	}

	public static void BeginInvoke<T0, T1>(Action<T0, T1> _Action, T0 _Arg0, T1 _Arg1)
	{
		BeginInvoke(() => _Action(_Arg0, _Arg1));
	}

	public static void BeginInvoke<T0, T1, T2>(Action<T0, T1, T2> _Action, T0 _Arg0, T1 _Arg1, T2 _Arg2)
	{
		BeginInvoke(() => _Action(_Arg0, _Arg1, _Arg2));
	}

	private void Update()
	{
		// Background callers block while the queue runs. The lock is reentrant, so actions queued
		// from inside an action are kept for the next pass.
		lock (m_ActionQueue)
		{
			int count = m_ActionQueue.Count;
			while (count-- > 0)
			{
				Action action = m_ActionQueue.Dequeue();
				if (action != null)
				{
					try
					{
						action();
					}
					catch (Exception e)
					{
						Print.LogError("Error on event invokation: " + e);
					}
				}
			}
		}
	}
}
