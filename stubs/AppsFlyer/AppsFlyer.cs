// Stand-in for the AppsFlyer install-attribution SDK (AppsFlyer, AFInAppEvents,
// AppsFlyerTrackerCallbacks): it keeps what the game sets and the events it tracks in memory
// and sends nothing anywhere.
using System.Collections.Generic;
using UnityEngine;

public static class AFInAppEvents
{
	public const string PURCHASE = "af_purchase";
	public const string CONTENT_ID = "af_content_id";
	public const string REVENUE = "af_revenue";
	public const string CURRENCY = "af_currency";
}

public static class AppsFlyer
{
	private static readonly List<KeyValuePair<string, Dictionary<string, string>>> m_Events = new List<KeyValuePair<string, Dictionary<string, string>>>();

	public static string AppID { get; private set; }
	public static string DevKey { get; private set; }
	public static string AndroidID { get; private set; }
	public static string GCMProjectNumber { get; private set; }
	public static string CustomerUserID { get; private set; }
	public static bool LaunchTracked { get; private set; }

	/// <summary>
	/// The events tracked so far, oldest first.
	/// </summary>
	public static IList<KeyValuePair<string, Dictionary<string, string>>> TrackedEvents { get { return m_Events.AsReadOnly(); } }

	public static void setAppID(string _AppID) { AppID = _AppID; }
	public static void setAppsFlyerKey(string _Key) { DevKey = _Key; }
	public static void setAndroidIdData(string _AndroidID) { AndroidID = _AndroidID; }
	public static void setGCMProjectNumber(string _Number) { GCMProjectNumber = _Number; }
	public static void setCustomerUserID(string _UserID) { CustomerUserID = _UserID; }
	public static void trackAppLaunch() { LaunchTracked = true; }

	public static void trackRichEvent(string _EventName, Dictionary<string, string> _Values)
	{
		m_Events.Add(new KeyValuePair<string, Dictionary<string, string>>(_EventName, new Dictionary<string, string>(_Values)));
	}
}

/// <summary>
/// The object the SDK sends its answers to; the stand-in sends none.
/// </summary>
public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
}
