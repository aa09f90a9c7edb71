/*
 * Stores, for each account, the state of the enable-notifications dialog: whether the player
 * agreed, how many times the dialog was shown, and whether it was shown for the app's current
 * major version. Init loads the three cached fields from player prefs, and each setter writes to
 * prefs and to the cache together, so Init must run before the values are read. The show checks
 * are constants: the dialog checks return false, and the token request returns true.
 */
using System;
using UnityEngine;

public class EnableNotificaitonInfo
{
    private string SHOWN_TIMES_KEY
    {
        get { return Utility.CombineKey("ENABLE_NOTIFICARIONS_DIALOG_SHOW_TIMES_", Account.instance.ID.ToString()); }
    }

    private string SHOWED_FOR_CURRENT_VERSION_KEY
    {
        // The key includes the major version, so a new major version starts with no stored flag.
        get { return Utility.CombineKey("ENABLE_NOTIFICARIONS_DIALOG_SHOWED_FOR_VERSION_" + CurrentMajorVersion, Account.instance.ID.ToString()); }
    }

    private string PLAYER_ENBLE_NOTIFICATIONS_KEY
    {
        get { return Utility.CombineKey("ENABLE_NOTIFICATIONS_OK_", Account.instance.ID.ToString()); }
    }

	private bool m_PlayerEnableNotifications;
    public bool PlayerEnableNotifications
    {
		private get
		{
            return m_PlayerEnableNotifications;
        }
        set
        {
			// Stored as 1 or 0, and Init reads only 1 as true.
			PlayerPrefsController.SetInt(PLAYER_ENBLE_NOTIFICATIONS_KEY, value ? 1 : 0);
			m_PlayerEnableNotifications = value;
        }
    }

	private int m_ShowTimes;
    private int ShownTimes
    {
        get
        {
			return m_ShowTimes;
        }
        set
        {
			PlayerPrefsController.SetInt(SHOWN_TIMES_KEY, value);
			m_ShowTimes = value;
        }
    }

	private bool m_ShowedForCurrentVersion;
    private bool ShowedForCurrentVersion
    {
		get
		{
			return m_ShowedForCurrentVersion;
		}
		set
		{
			PlayerPrefsController.SetBool(SHOWED_FOR_CURRENT_VERSION_KEY, value);
			m_ShowedForCurrentVersion = value;
		}
    }

    private int CurrentMajorVersion
    {
        get
        {
            int majorVersion = -1;

            Version appVersion = null;
            // Version.TryParse needs at least two parts: "3.12.1" gives 3, but "3" alone fails and
            // leaves -1.
            if (Version.TryParse(Application.version, out appVersion))
            {
                majorVersion = appVersion.Major;
            }

            return majorVersion;
        }
    }

    private bool CanShow
    {
        get
        {
            return false;
        }
    }

    public bool CanShowMainMenu
    {
        get
        {
	        return false;
        }
    }

    public bool CanShowAfterDailyBonus
    {
        get
        {
            return false;
        }
    }

    public bool CanRequestTokenAfterLogin
    {
        get
        {
            return true;
        }
    }

    public void Init()
    {
        m_PlayerEnableNotifications = PlayerPrefsController.GetInt(PLAYER_ENBLE_NOTIFICATIONS_KEY, 0) == 1;
        
		m_ShowTimes = PlayerPrefsController.GetInt(SHOWN_TIMES_KEY, 0);

		m_ShowedForCurrentVersion = PlayerPrefsController.GetBool(SHOWED_FOR_CURRENT_VERSION_KEY, false);
    }

    public void DialogShown()
    {
        // The increment reads the cached count and writes the new value to prefs as well.
        ShownTimes++;
        ShowedForCurrentVersion = true;
    }
}
