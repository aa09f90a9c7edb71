// Stand-in for the phone's native plug-in behind HWUtils (Android/iOS code reached through the
// engine): sibling apps' shared login (content providers), the store review dialog, the battery,
// the system clipboard and dialogs, notifications and the SDK ids kept in the package. This
// machine has none of them: no sibling app shares a login, no review dialog can show, the battery
// reads full and not charging, dialogs are printed and answered at once, the clipboard is kept in
// memory and the SDK ids are empty.
using System;
using System.Linq;

public static partial class HWUtils
{
	private static string m_Clipboard = string.Empty;
	private static string m_LaunchUrl;
	private static bool m_LaunchUrlRead;
	private static bool m_PreferCustomBottomEdges;

	#region Shared login of sibling apps
	public static string getLastLoginToken(string[] _ContentProviderUris)
	{
		return string.Empty;
	}

	public static string getLastLoginType(string[] _ContentProviderUris)
	{
		return string.Empty;
	}

	public static string getLastMagic(string[] _ContentProviderUris)
	{
		return string.Empty;
	}

	public static void setLastLoginInfo(string _AuthToken, string _LoginType, string _Magic)
	{
		Print.Log("[HWUtils] No sibling app to share the login with");
	}
	#endregion

	#region Package and store
	public static bool isGooglePlayInstalled()
	{
		return false;
	}

	public static bool isSystemApp()
	{
		return false;
	}

	public static int GetBundleVersionCode()
	{
		return 0;
	}

	public static string getAndroidId()
	{
		return string.Empty;
	}

	public static string getTelephonyId()
	{
		return string.Empty;
	}

	public static string GetInternalFilesDir()
	{
		return string.Empty;
	}

	public static string getHockeyAppID()
	{
		return string.Empty;
	}

	public static string getTapjoyAppID()
	{
		return string.Empty;
	}

	public static string getUnityAdsGameID()
	{
		return string.Empty;
	}

	public static bool canShowNativeReviewDialog()
	{
		return false;
	}

	public static void showNativeReviewDialog()
	{
		Print.Log("[HWUtils] No store review dialog on this machine");
	}
	#endregion

	#region Launch link
	/// <summary>
	/// The link the app was opened with: on this machine a command-line argument holding "://".
	/// </summary>
	public static string getAppLaunchUrl()
	{
		if (!m_LaunchUrlRead)
		{
			m_LaunchUrlRead = true;
			m_LaunchUrl = Environment.GetCommandLineArgs().Skip(1).FirstOrDefault(_Arg => _Arg.Contains("://"));
		}
		return m_LaunchUrl;
	}

	public static void clearAppLaunchUrl()
	{
		m_LaunchUrlRead = true;
		m_LaunchUrl = null;
	}
	#endregion

	#region Device
	/// <summary>
	/// The screen's diagonal in inches; 0 here, where the screen is not the device's own.
	/// </summary>
	public static float getDeviceDiagonal()
	{
		return 0f;
	}

	public static float getChargeLevel()
	{
		return 1f;
	}

	public static bool isBatteryCharging()
	{
		return false;
	}

	public static bool IsClipboardAccessible
	{
		get { return true; }
	}

	public static void CopyToClipboard(string _Text)
	{
		m_Clipboard = _Text ?? string.Empty;
	}

	public static void PreferCustomBottomEdges(bool _Prefer)
	{
		m_PreferCustomBottomEdges = _Prefer;
	}

	public static void CancelAllNotifications()
	{
		Print.Log("[HWUtils] No notifications to cancel");
	}

	public static void SetupApplicationMenu()
	{
		Print.Log("[HWUtils] No application menu on this machine");
	}

	public static void SetupApplicationWindow(bool _FirstLaunch)
	{
		Print.Log("[HWUtils] Application window kept as the host made it");
	}

	/// <summary>
	/// The dialog is printed and its only button pressed at once.
	/// </summary>
	public static void ShowLinkifyDialog(string _Title, string _Text, string _Button, Action _OnClose)
	{
		Print.Log(string.Format("[HWUtils] Dialog \"{0}\": {1} [{2}]", _Title, _Text, _Button));
		if (_OnClose != null)
			_OnClose();
	}

	public static void ShowEmailComposer(string _To, string _Subject, string _Body, string _Attachment)
	{
		Print.Log(string.Format("[HWUtils] E-mail to {0}: \"{1}\" {2} {3}", _To, _Subject, _Body, _Attachment));
	}
	#endregion
}
