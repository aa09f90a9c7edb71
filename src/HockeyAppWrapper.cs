/*
 * Holds settings and helpers for crash-log upload: a connectivity test, a log directory under
 * persistent data, and static Init, SetUserID and Uninit entry points.
 */
using UnityEngine;

public class HockeyAppWrapper : MonoBehaviour
{

	private const string HOCKEYAPP_QUIT_FLAG_KEY = "HockeyAppUninitedLastTime";
	/// <summary>
	/// Format template with two placeholders that must be filled before use.
	/// </summary>
	private const string HOCKEYAPP_URL = "https://rink.hockeyapp.net/api/2/apps/{0}/crashes/upload?sdk=HockeySDK&sdk_version={1}";
	private const string LOG_FILE_DIR = "/HockeyApp/";
	private const int MAX_LOG_SIZE = 199800;
	private const int MAX_DESCR_SIZE = 20000;

	private static bool IsConnected
	{
		get
		{
			// Only LAN or carrier reachability counts as connected; NotReachable gives false.
			return	Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork
				||	Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
		}
	}

	// ==============================================
	private static string LogFilePath
	// ==============================================
	{
		get
		{
			// Uses plain concatenation rather than Path.Combine, so the result keeps the trailing
			// separator from LOG_FILE_DIR.
			return Application.persistentDataPath + LOG_FILE_DIR;
		}
	}

	// ==============================================
	public static void Init(string _AppID, string _UserID, string _MetaData)
	// ==============================================
	{
	}

	// ==============================================
	public static void SetUserID(string _UserID)
	// ==============================================
	{
	}

	// ==============================================
	public static void Uninit()
	// ==============================================
	{
	}

}
