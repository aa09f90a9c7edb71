/*
 * Shows modal notifications one at a time: each request is queued, and a single coroutine takes
 * them in order, waits for each to finish notifying, then closes it before showing the next. The
 * static constructor creates the singleton object, DoAwake publishes it through instance, and Init
 * registers the drawing group, a strip 200 units high across the camera width at popup priority.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NotificationManager : UINode
{
	public static NotificationManager instance;

	UINotificationModal m_ActiveNotification;
	Queue<UINotificationModal> m_PendingNotifications = new Queue<UINotificationModal>();
	Coroutine						m_NotifyRoutine;
	
	static NotificationManager()
	{
		PluginUtility.CreateSinglton<NotificationManager>();
	}

	protected override void DoAwake()
	{
		instance = this;
		base.DoAwake();
	}
	
	protected override void DoDestroy()
	{
		base.DoDestroy();
		instance = null;
	}
	
	public void Init()
	{
		UIRender.RegisterGroup(this, new Rect(.0f, .0f, UICamera.width, 200.0f), UIPriority.Popup, 0);
	}

	/// <summary>
	/// Drops queued notifications, stops the routine and removes the one on screen; m_NotifyRoutine
	/// is nulled so the next Notify starts a fresh routine.
	/// </summary>
	public void Reset()
	{
		m_PendingNotifications.Clear();

		StopAllCoroutines();
		m_NotifyRoutine = null;

		if (m_ActiveNotification.IsNotNULL()) m_ActiveNotification.Remove(-1.0f);
		m_ActiveNotification = null;
	}

	public UINotification CreateModalNotificaiton(NotificationStyle _Style, params System.Action<UINotification>[] _Modificators)
	{
		return CreateModalNotificaiton(_Style,
			new UISize(275.0f, 104.0f),
			new UISize(450.0f, 200.0f), 5.0f, _Modificators);
	}
	
	UINotification CreateModalNotificaiton(NotificationStyle _Style, UISize _MinSize, UISize _MaxSize, float _LifeTime, params System.Action<UINotification>[] _Modificators)
	{
		return Notify(UINotificationModal.Create(this, _MinSize, _MaxSize, _Style, _LifeTime, _Modificators));
	}

	UINotificationModal Notify(UINotificationModal _Notification)
	{
		m_PendingNotifications.Enqueue(_Notification);
		// Only one routine runs at a time; later calls just add to the queue it is draining.
		if (m_NotifyRoutine == null) m_NotifyRoutine = StartCoroutine(NotifyRoutine());
		return _Notification;
	}
	
	IEnumerator NotifyRoutine()
	{
		while (m_PendingNotifications.Count > 0)
		{
			m_ActiveNotification = m_PendingNotifications.Dequeue();
			if (m_ActiveNotification.IsNULL()) continue;

			yield return m_ActiveNotification.Notify();

			// When more are waiting, the current one is squashed without waiting so the next
			// appears at once; the last one slides up and is awaited before the state is cleared.
			if (m_PendingNotifications.Count > 0)
			{
				m_ActiveNotification.SquashDownClose();
			}
			else
			{
				yield return m_ActiveNotification.SlideUpClose();
			}
		}
		
		m_ActiveNotification = null;
		m_NotifyRoutine = null;
	}
}
