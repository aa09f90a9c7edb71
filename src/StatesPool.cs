/*
 * Runs a queue of timed states in order: the head state is started once its start time is reached,
 * then stopped and removed once its stop time is reached, and the next one is checked in the same
 * pass. Only a started head counts as current and receives Update calls.
 */
using System.Collections.Generic;

public class StatesPool
{
	private float m_Time;

	private List<IState> m_States = new List<IState>();

	public IState Current
	{
		get
		{
			if (m_States == null || m_States.Count == 0)
			{
				return null;
			}
			return m_States[0].IsInited ? m_States[0] : null;
		}
	}

	public int Length
	{
		get
		{
			return m_States.Count;
		}
	}

	public IState First
	{
		get
		{
			if (m_States.Count == 0)
			{
				return null;
			}
			return m_States[0];
		}
	}

	public List<IState> StatesListCopy
	{
		get
		{
			return new List<IState>(m_States);
		}
	}

	public void Add(IState _State)
	{
		m_States.Add(_State);
	}

	public void Start(float _Time)
	{
		m_Time = _Time;
		if (m_States.Count == 0)
		{
			return;
		}
		while (m_States.Count > 0)
		{
			IState iState = m_States[0];
			if (iState.StartTime <= _Time && !iState.IsInited)
			{
				iState.IsInited = true;
				iState.Start();
			}
			// Start may change the list, so if the head is no longer this state the loop begins
			// again with the new head.
			if (m_States.Count == 0 || m_States[0] != iState)
			{
				continue;
			}
			if (iState.StopTime <= _Time)
			{
				iState.Stop();
				if (m_States.Count > 0 && m_States[0] == iState)
				{
					m_States.RemoveAt(0);
				}
				continue;
			}
			// Halts at the first state that has not reached its stop time, so later states wait
			// even if their own times have passed.
			break;
		}
	}

	/// <summary>
	/// Starts any unstarted head before stopping it and loops until the list is empty, so every
	/// queued state gets both Start and Stop.
	/// </summary>
	public void StopCurrent()
	{
		while (m_States.Count > 0)
		{
			IState iState = m_States[0];
			if (!iState.IsInited)
			{
				iState.IsInited = true;
				iState.Start();
			}
			if (m_States.Count != 0 && m_States[0] == iState)
			{
				iState.Stop();
				if (m_States.Count > 0 && m_States[0] == iState)
				{
					m_States.RemoveAt(0);
				}
			}
		}
	}

	/// <summary>
	/// Unlike StopCurrent, states that were never started are dropped without Start or Stop.
	/// </summary>
	public void StopAll()
	{
		while (m_States.Count > 0)
		{
			IState iState = m_States[0];
			if (iState.IsInited)
			{
				iState.Stop();
			}
			if (m_States.Count != 0 && m_States[0] == iState)
			{
				m_States.RemoveAt(0);
			}
		}
	}

	public void Update(float _Time)
	{
		m_Time = _Time;
		while (m_States != null && m_States.Count > 0)
		{
			IState iState = m_States[0];
			if (iState.StartTime <= m_Time && !iState.IsInited)
			{
				iState.IsInited = true;
				iState.Start();
			}
			if (m_States.Count == 0 || m_States[0] != iState)
			{
				continue;
			}
			if (iState.StopTime <= m_Time)
			{
				iState.Stop();
				if (m_States.Count > 0 && m_States[0] == iState)
				{
					m_States.RemoveAt(0);
				}
				continue;
			}
			break;
		}
		IState current = Current;
		if (current != null)
		{
			current.Update(m_Time);
		}
	}
}
