using System;
using System.Collections.Generic;

/// <summary>
/// Holds the handlers of an event in subscription order. InvokeEvent calls a copy of the list, so
/// a handler may subscribe or unsubscribe while the event runs.
/// </summary>
public class CustomEventList
{
	private readonly List<Action> m_Handlers = new List<Action>();

	public event Action Event
	{
		add { if (value != null) m_Handlers.Add(value); }
		remove { m_Handlers.Remove(value); }
	}

	public bool IsEmpty
	{
		get { return m_Handlers.Count == 0; }
	}

	public void InvokeEvent()
	{
		foreach (Action handler in m_Handlers.ToArray())
		{
			handler();
		}
	}
}

/// <summary>
/// CustomEventList for handlers of two arguments.
/// </summary>
public class CustomEventList<T1, T2>
{
	private readonly List<Action<T1, T2>> m_Handlers = new List<Action<T1, T2>>();

	public event Action<T1, T2> Event
	{
		add { if (value != null) m_Handlers.Add(value); }
		remove { m_Handlers.Remove(value); }
	}

	public bool IsEmpty
	{
		get { return m_Handlers.Count == 0; }
	}

	public void InvokeEvent(T1 _Arg1, T2 _Arg2)
	{
		foreach (Action<T1, T2> handler in m_Handlers.ToArray())
		{
			handler(_Arg1, _Arg2);
		}
	}
}
