/*
 * Bridges a Java GCM manager class: registration goes out through static Java calls, while results
 * and notification payloads come back through public Invoke methods that raise events or queue
 * data. The static constructor triggers singleton creation, and Awake records the instance.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class GoogleCloudMessagingManager : MonoBehaviour
{
	public	AndroidJavaClass	m_Class	= new AndroidJavaClass("com.casino.service.GCMManager");

	public	event	System.Action<string>	RegisterSuccess;
	public	event	System.Action<string>	RegisterFail;

	private	List<string>					m_PendingNotifications	= new List<string>();


	public	static	GoogleCloudMessagingManager	Instance
	{
		get;
		private set;
	}


	static GoogleCloudMessagingManager()
	{
		PluginUtility.CreateSinglton<GoogleCloudMessagingManager>();
	}

	private void Awake()
	{
		Instance = this;
	}


	public	void			Register(string _SenderId)
	{
		if(null != m_Class)
		{
			m_Class.CallStatic("register", _SenderId);
		}
	}

	public	IEnumerable<string>		GetNotificaions(bool _Check)
	{
		if(_Check)
		{
			CheckForNotification();
		}
		// Returns the live list, not a copy, so callers holding it see later additions and
		// ClearNotifications.
		return	m_PendingNotifications;
	}

	public	void	ClearNotifications()
	{
		m_PendingNotifications.Clear();
		HWUtils.CancelAllNotifications();
	}

	public	bool	GetNotificationSettings()
	{
		// Yields false without calling Java when the class is null.
		return	null != m_Class && m_Class.CallStatic<bool>("getNotificationSettings");
	}

	public	void	InvokeRegisterSuccess(string _RegisterId)
	{
		if(null != RegisterSuccess)
		{
			RegisterSuccess.Invoke(_RegisterId);
		}
	}

	public	void	InvokeRegisterFail(string _Error)
	{
		if(null != RegisterFail)
		{
			RegisterFail.Invoke(_Error);
		}
	}

	public	void	InvokeNotification(string _Data)
	{
		m_PendingNotifications.Add(_Data);
	}



	private	void	CheckForNotification()
	{
		if(null != m_Class)
		{
			string[]	arr	= m_Class.CallStatic<string[]>("checkForNotification");
			// Entries are appended without deduplication.
			m_PendingNotifications.AddRange(arr);
		}
	}

}
