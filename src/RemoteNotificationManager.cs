using System.Collections.Generic;
using Network.Packets;
using UnityEngine;

/// <summary>
/// Push notifications: registers the device with the push service (Google Cloud Messaging, on
/// Android) and hands the server its token; and runs notification events (a link to open) once
/// the player is logged in, keeping them until then.
/// </summary>
public class RemoteNotificationManager : MonoBehaviour
{
	/// <summary>
	/// A notification to act on: its data (an "url" to open), whether it came while the game was
	/// running, and whether such a one is to be ignored.
	/// </summary>
	public class EventDescr
	{
		public Dictionary<string, object> eventData;
		public bool fromOnline;
		public bool ignoreOnline;
	}

	/// <summary>
	/// The push service kind the server is told with the token.
	/// </summary>
	private const int REMOTE_TYPE_GCM = 1;

	private static readonly List<EventDescr> m_Events = new List<EventDescr>();
	private static RemoteNotificationManager m_Instance;
	private static bool m_Started;

	public static bool IsSupport
	{
		get { return Application.platform == RuntimePlatform.Android && !string.IsNullOrEmpty(AppConfig.GCM_SENDER_ID); }
	}

	public static void StartRemoteNotifications()
	{
		if (!IsSupport || m_Started)
			return;
		m_Started = true;
		Account.instance.PushTokenType = PushTokenType.Request;
		GoogleCloudMessagingManager.Instance.RegisterSuccess += OnRegisterSuccess;
		GoogleCloudMessagingManager.Instance.RegisterFail += OnRegisterFail;
		GoogleCloudMessagingManager.Instance.Register(AppConfig.GCM_SENDER_ID);
	}

	public static void StopRemoteNotifications()
	{
		if (!m_Started)
			return;
		m_Started = false;
		GoogleCloudMessagingManager.Instance.RegisterSuccess -= OnRegisterSuccess;
		GoogleCloudMessagingManager.Instance.RegisterFail -= OnRegisterFail;
		m_Events.Clear();
	}

	public static void AddEvent(EventDescr _Event)
	{
		if (_Event == null || (_Event.fromOnline && _Event.ignoreOnline))
			return;
		m_Events.Add(_Event);
		if (m_Instance == null)
			m_Instance = Utility.CreateObject<RemoteNotificationManager>(null, "RemoteNotificationManager");
	}

	private static void OnRegisterSuccess(string _Token)
	{
		Account.instance.PushTokenType = PushTokenType.Exist;
		GameClient.instance.Send(new SetPushToken(_Token, REMOTE_TYPE_GCM, null, Print.LogError));
	}

	private static void OnRegisterFail(string _Error)
	{
		Account.instance.PushTokenType = PushTokenType.None;
		Print.LogWarning("Push notifications registration failed: " + _Error);
	}

	/// <summary>
	/// Events wait for the login; then each one's link opens, in the order they came.
	/// </summary>
	private void Update()
	{
		if (m_Events.Count == 0 || Account.instance.Status != AccountStatus.Logged)
			return;
		EventDescr[] events = m_Events.ToArray();
		m_Events.Clear();
		foreach (EventDescr descr in events)
		{
			object url;
			if (descr.eventData != null && descr.eventData.TryGetValue("url", out url) && url is string)
				UrlProcessor.Open((string)url, false);
		}
	}
}
