using System;
using Core;
using Network.Packets;
using UnityEngine;

/// <summary>
/// Keeps the number of players online: while anyone listens and the client is connected, it asks
/// the server (GETONLINECOUNT) at once and then every REQUEST_INTERVAL seconds, and tells the
/// listeners each answer.
/// </summary>
public class OnlinePlayersCounter : MonoBehaviour
{
	private const float REQUEST_INTERVAL = 60f;
	private const float MIN_REQUEST_INTERVAL = 5f;

	private static OnlinePlayersCounter m_Instance;

	private Action<int> m_UpdatePlayersCount;
	private float m_NextRequestTime;
	private float m_LastRequestTime = float.NegativeInfinity;

	public static OnlinePlayersCounter instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = PluginUtility.CreateSinglton<OnlinePlayersCounter>();
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// The last count the server gave (0 before the first answer).
	/// </summary>
	public int PlayersCount { get; private set; }

	/// <summary>
	/// A new listener brings the next request forward, to now or MIN_REQUEST_INTERVAL after the
	/// last one.
	/// </summary>
	public event Action<int> UpdatePlayersCount
	{
		add
		{
			m_UpdatePlayersCount += value;
			m_NextRequestTime = Mathf.Min(m_NextRequestTime, m_LastRequestTime + MIN_REQUEST_INTERVAL);
		}
		remove
		{
			m_UpdatePlayersCount -= value;
		}
	}

	private void Awake()
	{
		if (m_Instance == null)
		{
			m_Instance = this;
		}
	}

	private void Update()
	{
		if (m_UpdatePlayersCount == null || Time.time < m_NextRequestTime)
		{
			return;
		}

		if (GameClient.instance == null || !GameClient.instance.IsConnected)
		{
			return;
		}

		// An unanswered request is simply asked again after the interval.
		m_LastRequestTime = Time.time;
		m_NextRequestTime = Time.time + REQUEST_INTERVAL;
		GameClient.instance.Send(new OnlineCount(OnCount));
	}

	private void OnCount(int _Count)
	{
		PlayersCount = _Count;

		if (m_UpdatePlayersCount != null)
		{
			m_UpdatePlayersCount(_Count);
		}
	}
}
