using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;

/// <summary>
/// The client's HTTP calls: GET and POST (form or raw body), as coroutines to wait on or as
/// fire-and-forget calls run by the manager's own object, and bundle downloads. A call that fails
/// on the network is tried once more through the proxy route of RemoteConfig, unless the build,
/// the remote config or the caller turns the proxy off.
/// </summary>
public class HttpManager : MonoBehaviour
{
	/// <summary>
	/// One finished (or abandoned) HTTP exchange.
	/// </summary>
	public class Request
	{
		public string Url { get; private set; }
		public bool IsDone { get; private set; }
		public string Error { get; private set; }
		public string Text { get; private set; }
		public byte[] Bytes { get; private set; }
		public Dictionary<string, string> ResponseHeaders { get; private set; }
		public AssetBundle AssetBundle { get; internal set; }

		public bool IsSuccess
		{
			get { return IsDone && string.IsNullOrEmpty(Error); }
		}

		/// <summary>
		/// The status of the response line ("HTTP/1.1 200 OK"); 0 when no response came.
		/// </summary>
		public HttpStatusCode StatusCode
		{
			get
			{
				string status;
				if (ResponseHeaders == null || !ResponseHeaders.TryGetValue("STATUS", out status) || status == null)
					return 0;
				string[] parts = status.Split(' ');
				int code;
				return parts.Length > 1 && int.TryParse(parts[1], out code) ? (HttpStatusCode)code : 0;
			}
		}

		/// <summary>
		/// True when the answer comes from the host asked, not from a page put in its way (a
		/// captive portal or a redirect to another site).
		/// </summary>
		public bool CheckMagic
		{
			get
			{
				Uri asked, answered;
				if (!IsDone || !Uri.TryCreate(Url, UriKind.Absolute, out asked))
					return false;
				string location;
				if (ResponseHeaders != null && ResponseHeaders.TryGetValue("LOCATION", out location) && Uri.TryCreate(asked, location, out answered))
					return string.Equals(asked.Host, answered.Host, StringComparison.OrdinalIgnoreCase);
				return true;
			}
		}

		internal Request(string _Url)
		{
			Url = _Url;
		}

		internal void Finish(WWW _Www)
		{
			IsDone = true;
			Error = _Www.error;
			ResponseHeaders = _Www.responseHeaders;
			if (string.IsNullOrEmpty(Error))
			{
				Bytes = _Www.bytes;
				Text = _Www.text;
			}
		}

		internal void Fail(string _Error)
		{
			IsDone = true;
			Error = _Error;
		}
	}

	private static HttpManager m_Instance;
	private static bool m_UIReady;

	private static HttpManager Instance
	{
		get
		{
			if (m_Instance == null)
				m_Instance = PluginUtility.CreateSinglton<HttpManager>("HttpManager");
			return m_Instance;
		}
	}

	/// <summary>
	/// Called once the first menu is up: from then on a failed call is reported to the player's
	/// log as well as to its caller.
	/// </summary>
	public static void InitUI()
	{
		m_UIReady = true;
		var instance = Instance;
	}

	private void Awake()
	{
		m_Instance = this;
	}

	private void OnDestroy()
	{
		if (m_Instance == this)
			m_Instance = null;
	}

	#region GET
	public static void GET(string _Name, string _Url, Action<Request> _Callback = null, bool _IgnoreProxy = false, bool _Verbose = true)
	{
		Instance.StartCoroutine(GETCoroutine(_Name, _Url, _Callback, _IgnoreProxy, _Verbose));
	}

	public static IEnumerator GETCoroutine(string _Name, string _Url, Action<Request> _Callback = null, bool _IgnoreProxy = false, bool _Verbose = true)
	{
		return Run(_Name, _Url, _ViaUrl => new WWW(_ViaUrl), _Callback, _IgnoreProxy, _Verbose);
	}
	#endregion

	#region POST
	public static void POST(string _Name, string _Url, WWWForm _Form, Action<Request> _Callback = null, bool _IgnoreProxy = false, bool _Verbose = true)
	{
		Instance.StartCoroutine(POSTCoroutine(_Name, _Url, _Form, _Callback, _IgnoreProxy, _Verbose));
	}

	public static void POST(string _Name, string _Url, byte[] _Data, Dictionary<string, string> _Headers, Action<Request> _Callback = null, bool _IgnoreProxy = false, bool _Verbose = true)
	{
		Instance.StartCoroutine(Run(_Name, _Url, _ViaUrl => new WWW(_ViaUrl, _Data, _Headers ?? new Dictionary<string, string>()), _Callback, _IgnoreProxy, _Verbose));
	}

	public static IEnumerator POSTCoroutine(string _Name, string _Url, WWWForm _Form, Action<Request> _Callback = null, bool _IgnoreProxy = false, bool _Verbose = true)
	{
		return Run(_Name, _Url, _ViaUrl => new WWW(_ViaUrl, _Form ?? new WWWForm()), _Callback, _IgnoreProxy, _Verbose);
	}
	#endregion

	/// <summary>
	/// Downloads an asset bundle: from the streaming assets folder when _IsStreamingAsset, else
	/// from the web through the cache, kept there by _File and _Hash. _OnProgress gets the share done
	/// each frame; _OnCancel returning true abandons the download with an error.
	/// </summary>
	public static IEnumerator DownloadCoroutine(string _Name, string _Url, Hash128 _Hash, string _File, Action<float> _OnProgress, Func<bool> _OnCancel, Action<Request> _Callback, bool _IsStreamingAsset)
	{
		var request = new Request(_Url);
		Print.Log(string.Format("[HttpManager] {0}: download {1} ({2}, {3})", _Name, _File, _Hash, _Url));
		using (var www = _IsStreamingAsset ? new WWW(_Url) : WWW.LoadFromCacheOrDownload(_Url, new CachedAssetBundle(_File, _Hash)))
		{
			while (!www.isDone)
			{
				if (_OnCancel != null && _OnCancel())
				{
					request.Fail("Cancelled");
					if (_Callback != null)
						_Callback(request);
					yield break;
				}
				if (_OnProgress != null)
					_OnProgress(www.progress);
				yield return null;
			}
			request.Finish(www);
			if (request.IsSuccess)
				request.AssetBundle = www.assetBundle;
		}
		if (_OnProgress != null)
			_OnProgress(1f);
		if (!request.IsSuccess)
			Print.LogError(string.Format("[HttpManager] {0}: {1} failed: {2}", _Name, _Url, request.Error));
		if (_Callback != null)
			_Callback(request);
	}

	private static bool UseProxy(bool _IgnoreProxy)
	{
		return !_IgnoreProxy && AppConfig.SUPPORT_PROXY && !RemoteConfig.IgnoreProxy && !string.IsNullOrEmpty(RemoteConfig.ProxyURL);
	}

	private static IEnumerator Run(string _Name, string _Url, Func<string, WWW> _Create, Action<Request> _Callback, bool _IgnoreProxy, bool _Verbose)
	{
		var request = new Request(_Url);
		if (_Verbose)
			Print.Log(string.Format("[HttpManager] {0}: {1}", _Name, _Url));
		using (var www = _Create(_Url))
		{
			yield return www;
			request.Finish(www);
		}
		// Only a call that got no answer at all goes through the proxy; an HTTP error status is
		// the server's answer.
		if (!request.IsSuccess && request.StatusCode == 0 && UseProxy(_IgnoreProxy))
		{
			string proxied = RemoteConfig.ProxyURL + WWW.EscapeURL(_Url);
			if (_Verbose)
				Print.Log(string.Format("[HttpManager] {0}: retry through {1}", _Name, proxied));
			request = new Request(_Url);
			using (var www = _Create(proxied))
			{
				yield return www;
				request.Finish(www);
			}
		}
		if (!request.IsSuccess && (_Verbose || m_UIReady))
			Print.LogWarning(string.Format("[HttpManager] {0}: {1} failed: {2}", _Name, _Url, request.Error));
		else if (_Verbose)
			Print.Log(string.Format("[HttpManager] {0}: {1} bytes", _Name, request.Bytes == null ? 0 : request.Bytes.Length));
		if (_Callback != null)
			_Callback(request);
	}
}
