// Stand-in for the Facebook SDK's calls the client makes (namespace Facebook.Unity). The sign-in
// service is not here: the SDK initialises, nobody is ever signed in, and every dialog or graph
// request answers with an error. App events and purchases are not sent anywhere.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}

	/// <summary>
	/// What a sign-in, dialog or graph request answers: cancelled by the user, failed with an
	/// error, or the reply's fields.
	/// </summary>
	public class Result
	{
		public Result(bool _Cancelled, string _Error, Dictionary<string, object> _ResultDictionary)
		{
			Cancelled = _Cancelled;
			Error = _Error;
			ResultDictionary = _ResultDictionary;
		}

		public bool Cancelled { get; private set; }
		public string Error { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }
	}

	/// <summary>
	/// The signed-in session's token; there is none while nobody is signed in.
	/// </summary>
	public class AccessToken
	{
		public AccessToken(string _TokenString, IEnumerable<string> _Permissions)
		{
			TokenString = _TokenString;
			Permissions = _Permissions;
		}

		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }
	}

	public static class FB
	{
		public const string NOT_AVAILABLE = "Facebook is not available";

		public static string GraphApiVersion { get; set; }

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(string _AppID, string _ClientToken, bool _Cookie, bool _Logging, bool _Status, bool _Xfbml, bool _FrictionlessRequests,
		                        string _AuthResponse, string _Locale, Action<bool> _OnHideUnity, Action _OnInitComplete)
		{
			IsInitialized = true;
			if (_OnInitComplete != null)
				_OnInitComplete();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> _Permissions, Action<Result> _Callback)
		{
			Answer(_Callback);
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		public static void AppRequest(string _Message, string[] _To, IEnumerable<object> _Filters, IEnumerable<string> _ExcludeIDs, int? _MaxRecipients,
		                              string _Data, string _Title, Action<Result> _Callback)
		{
			Answer(_Callback);
		}

		public static void ShareLink(Uri _ContentUrl, string _ContentTitle, string _ContentDescription, Uri _PhotoUrl, Action<Result> _Callback)
		{
			Answer(_Callback);
		}

		public static void API(string _Query, HttpMethod _Method, Action<Result> _Callback, Dictionary<string, string> _FormData)
		{
			Answer(_Callback);
		}

		public static void LogAppEvent(string _EventName, float? _ValueToSum, Dictionary<string, object> _Parameters)
		{
		}

		public static void LogPurchase(float _Amount, string _Currency)
		{
		}

		static void Answer(Action<Result> _Callback)
		{
			if (_Callback != null)
				_Callback(new Result(false, NOT_AVAILABLE, null));
		}
	}
}
