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

	private static OnlinePlayersCounter m_Instance;

	private Action<int> m_UpdatePlayersCount;
	private float m_NextRequestTime;
	private bool m_Waiting;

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
	/// A new listener brings the next request forward to now.
	/// </summary>
	public event Action<int> UpdatePlayersCount
	{
		add
		{
			m_UpdatePlayersCount += value;
			m_NextRequestTime = 0f;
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
		if (m_UpdatePlayersCount == null || m_Waiting || Time.time < m_NextRequestTime)
		{
			return;
		}

		if (GameClient.instance == null || !GameClient.instance.IsConnected)
		{
			return;
		}

		m_Waiting = true;
		m_NextRequestTime = Time.time + REQUEST_INTERVAL;

		OnlineCount request = new OnlineCount(OnCount);
		request.Failed = () => { m_Waiting = false; };
		GameClient.instance.Send(request);
	}

	private void OnCount(int _Count)
	{
		m_Waiting = false;
		PlayersCount = _Count;

		if (m_UpdatePlayersCount != null)
		{
			m_UpdatePlayersCount(_Count);
		}
	}
}
