/*
 * Wraps a Java permission manager taken from the current Android activity, offering a direct check
 * and an asynchronous request. A request hands Java a PermissionResult proxy. When Java reports
 * back, the proxy converts the ungranted list to C# strings and starts a coroutine on the
 * singleton that calls the caller's callback.
 */
using UnityEngine;
using System.Collections;
using System;

public class AndroidPermissionManager : MonoBehaviour
{
	public	const	string	WRITE_EXTERNAL_STORAGE	= "android.permission.WRITE_EXTERNAL_STORAGE";
	public	const	string	READ_EXTERNAL_STORAGE	= "android.permission.READ_EXTERNAL_STORAGE";

	private	static	AndroidPermissionManager
	m_Instance;

	private	AndroidJavaObject
	m_Manager;

	public static AndroidPermissionManager Instance
	{
		get
		{
			if(null == m_Instance)
			{
				m_Instance = PluginUtility.CreateSinglton<AndroidPermissionManager>();
			}
			return m_Instance;
		}
	}

	private AndroidPermissionManager()
	{
		// The using blocks dispose the temporary class and activity references; only the object
		// returned by getPermissionManager is kept.
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				m_Manager = jo.Call<AndroidJavaObject>("getPermissionManager");
			}
		}
	}

	public	bool	CheckPermissionGranted(string _Permission)
	{
		return	m_Manager.Call<bool>("checkPermissionGranted", _Permission);
	}

	public	void	RequestPermissions(string[] _Permissions, Action<string[]> _CallbackWithUngrantedArray)
	{
		m_Manager.Call("requestPermissions", _Permissions, new PermissionResult(_CallbackWithUngrantedArray));
	}

	private	IEnumerator	CallbackCoroutine(Action<string[]> _Callback, string[] _Ungranted)
	{
		// Waiting one frame runs the callback from this component's coroutine loop rather than
		// inside the Java callback.
		yield return null;
		if(null != _Callback)
		{
			_Callback(_Ungranted);
		}
	}


	class	PermissionResult : AndroidJavaProxy
	{
		private	System.Action<string[]>
		m_Callback;

		public PermissionResult(System.Action<string[]> _Callback)
		:	base("com.casino.utils.PermissionManager$IPermissionResult")
		{
			m_Callback	= _Callback;
		}

		private void onResult( AndroidJavaObject _UngrantedArr )
		{
			using (AndroidJavaObject jc = new AndroidJavaClass("com.casino.utils.PermissionManager")) {
				string[]		ungrantedPermissions	= null;
				if(null != _UngrantedArr)
				{
					ungrantedPermissions = new string[_UngrantedArr.Call<int>("size")];
					for(int i = 0; i < ungrantedPermissions.Length; i++)
					{
						// Each element arrives as bytes decoded as UTF-16 little-endian; a null
						// Java array gives the callback null, not an empty array.
						ungrantedPermissions[i] = System.Text.Encoding.Unicode.GetString(_UngrantedArr.Call<byte[]>("get", i));
					}
				}

				Print.LogError("Ungranted in C#: " + (null == ungrantedPermissions ? "null" : string.Join(",", ungrantedPermissions)));
				if(null != AndroidPermissionManager.Instance)
				{
					AndroidPermissionManager.Instance.StartCoroutine(AndroidPermissionManager.Instance.CallbackCoroutine(m_Callback, ungrantedPermissions));
				}
			}
		}
	}
}
