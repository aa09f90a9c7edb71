using System;
using Network;
using UnityEngine;

/// <summary>
/// Plays a recorded hand on a replay table: the hand's events are raised again, marked as
/// replayed, with the pauses they had at the table (at most MAX_EVENT_GAP seconds each).
/// </summary>
public class ReplayPlayer : MonoBehaviour
{
	public const float MAX_EVENT_GAP = 1.5f;
	public const float START_DELAY = 0.5f;

	private PokerReplay m_Table;
	private int m_Next;
	private float m_NextTime;

	public Replay Replay { get; private set; }

	public bool Playing { get; private set; }

	public bool Finished
	{
		get { return Replay == null || m_Next >= Replay.Events.Count; }
	}

	/// <summary>
	/// Raised when playback starts (true) or stops (false).
	/// </summary>
	public event Action<bool> OnPlaying;

	public void Init(PokerReplay _Table, Replay _Replay)
	{
		m_Table = _Table;
		Replay = _Replay;
		m_Next = 0;
	}

	public void Play()
	{
		if (Playing || Finished)
			return;

		m_NextTime = m_Table.TimeProvider.Time + START_DELAY;
		SetPlaying(true);
	}

	public void Pause()
	{
		if (Playing)
			SetPlaying(false);
	}

	void Update()
	{
		if (!Playing || m_Table.IsNULL())
			return;

		while (!Finished && m_Table.TimeProvider.Time >= m_NextTime)
		{
			GameEventArgs current = Replay.Events[m_Next];
			m_Next++;
			Raise(current);

			if (!Finished)
			{
				double gap = (Replay.Events[m_Next].Timestamp - current.Timestamp).TotalSeconds;
				m_NextTime += Mathf.Clamp((float)gap, 0f, MAX_EVENT_GAP);
			}
		}

		if (Finished)
			SetPlaying(false);
	}

	private void Raise(GameEventArgs _Args)
	{
		GameEventArgs copy = _Args.Clone();
		if (copy == null)
			return;

		copy.Replay = true;
		copy.Invoke();
	}

	private void SetPlaying(bool _Playing)
	{
		Playing = _Playing;
		if (OnPlaying != null)
			OnPlaying(_Playing);
	}
}
