/*
 * Reads player settings saved in Android shared preferences and exposes them through
 * IMutualPlayerPrefs as nullable values. A getter returns null when its key is absent, and stored
 * booleans become 1 or 0. Reads use three stores: general settings, login data, and a lobby-filter
 * store picked on each access from the multiview and VIP state. Order matters in one place:
 * reading AuthToken while a token is stored sets a static flag, and the next EnableMultiview read
 * uses that flag to return a value even when its own key is missing.
 */
using System;

public class AndroidMutualPlayerPrefs : IMutualPlayerPrefs
{
    AndroidSharedPreferences m_Settings;
	AndroidSharedPreferences m_LoginSettings;

	const string MULTISCREEN_KEY = "ProfessionalMode";
	const string CARD_HINTS_KEY = "SettingCardHints";
	const string VIBRATON_KEY = "SettingVibration";
	const string FRIENDS_STATUS_KEY = "SettingFriendsStatus";

	const string SITS_FILTER_KEY = "SitsFilter";
    const string SPEED_FILTER_KEY = "SpeedFilter";
    const string FULL_FILTER_KEY = "FullFilter";
    const string VIP_FILTER_KEY = "ShowVIP";
    const string BET_FILTER_KEY = "BetFilter";

	const string AUTH_TOKEN_KEY = "AuthToken";
	const string LOGIN_KEY = "Normal.Login";
	const string LOGIN_METHOD_KEY = "LoginMethod";
    
    const string GARBETIA_LOGIN_TYPE = "Normal";
    const string GUEST_LOGIN_TYPE = "Guest";
    const string FACEBOOK_LOGIN_TYPE = "Facebook";
    const string ODNOKLASSNIKI_LOGIN_TYPE = "Odnoklassniki";



    /// <summary>
    /// Static, so it is shared by all instances. AuthToken sets it, and EnableMultiview reads it
    /// and then clears it.
    /// </summary>
    static bool m_Upgrading = false;

    /// <summary>
    /// The key is per account. For example, account ID 42 gives "ProfessionalMode42".
    /// </summary>
    public string MultiviewKey { get { return MULTISCREEN_KEY + Account.instance.ID; } }

	public AndroidSharedPreferences Settings
	{ 
		get
		{
			// Created on first use and then cached in the field.
			if(m_Settings == null)
			{
				m_Settings = new AndroidSharedPreferences(AppConfig.SHARED_PREFERENCE_NAMES.GARBETIA);
			}

			return m_Settings;
		}
	}

	public AndroidSharedPreferences LoginSettings
	{ 
		get
		{
			if(m_LoginSettings == null)
			{
				m_LoginSettings = new AndroidSharedPreferences(AppConfig.SHARED_PREFERENCE_NAMES.LOGIN);
			}

			return m_LoginSettings;
		}
	}

    /// <summary>
    /// Not cached: every access builds a new object. Each filter getter below calls it twice, once
    /// to check the key and once to read it.
    /// </summary>
    public AndroidSharedPreferences LobbySettings
	{
		get
		{
			if(Account.instance.EnableMultiview)
			{
				// Multiview plus VIP reads VIP_MULTIVIEW, and multiview alone reads MULTIVIEW.
				// Without multiview, VIP reads VIP and otherwise EMPTY.
				return VipManager.instance.VipEnabled ? new AndroidSharedPreferences(AppConfig.SHARED_PREFERENCE_NAMES.VIP_MULTIVIEW) : new AndroidSharedPreferences(AppConfig.SHARED_PREFERENCE_NAMES.MULTIVIEW);
			}
			else
			{
				return VipManager.instance.VipEnabled ? new AndroidSharedPreferences(AppConfig.SHARED_PREFERENCE_NAMES.VIP) : new AndroidSharedPreferences(AppConfig.SHARED_PREFERENCE_NAMES.EMPTY);
			}
		}
	}

	public int? BonusEarned
	{ 
		get{ return null; }
	}

	public string AuthToken
	{ 
		get
		{
			// This side effect arms the multiview fallback for the next EnableMultiview read.
			if(LoginSettings.ContainsKey(AUTH_TOKEN_KEY))
			{
				m_Upgrading = true;
			}

			return LoginSettings.ContainsKey(AUTH_TOKEN_KEY) ? LoginSettings.GetString(AUTH_TOKEN_KEY, null): null;
		}
	}

	public string Login
	{ 
		get
		{
			return 	LoginSettings.ContainsKey(LOGIN_KEY) ? LoginSettings.GetString(LOGIN_KEY, null): null;
		}
	}

	public string Password
	{ 
		get{ return null; }
	}

	public float? Volume
	{ 
		get { return null; }
	}

	public int? PokerTableSeats
	{ 
		get 
        {
			return LobbySettings.ContainsKey(SITS_FILTER_KEY) ? LobbySettings.GetInt(SITS_FILTER_KEY, 0): (int?)null;
		}
	}

	public int? PokerTableSpeed
	{
		get 
        {
			return LobbySettings.ContainsKey(SPEED_FILTER_KEY) ? LobbySettings.GetInt(SPEED_FILTER_KEY, 0): (int?)null;
		}
	}

    public int? PokerTableVIP
    {
        get
        {
            return LobbySettings.ContainsKey(VIP_FILTER_KEY) ? LobbySettings.GetInt(VIP_FILTER_KEY, 0) : (int?)null;
        }
    }

    public int? PokerTableDifficulty
    {
        get
        {
            int? value = LobbySettings.ContainsKey(BET_FILTER_KEY) ? LobbySettings.GetInt(BET_FILTER_KEY, 0) : (int?)null;
            // Only 0 to 2 pass. A stored 3 or -1 becomes null.
            if (value != null && (value > 2 || value < 0))
            {
                value = null;
            }
           
            return value;
        }
    }

    public int? PokerDeskCategory
    {
        get
        {
            // This reads the same key as PokerTableDifficulty but applies no range check.
            return LobbySettings.ContainsKey(BET_FILTER_KEY) ? LobbySettings.GetInt(BET_FILTER_KEY, 0) : (int?)null;
        }
    }

	public int? PokerTableFull
	{ 
		get 
        {
			// The stored value is inverted: 1 gives 0, and any other stored number gives 1.
			return LobbySettings.ContainsKey(FULL_FILTER_KEY) ? (LobbySettings.GetInt(FULL_FILTER_KEY, 0) == 1 ? 0 : 1) : (int?)null;
		}
	}

	public int? LoginType
	{ 
		get 
        {
			if(!LoginSettings.ContainsKey(LOGIN_METHOD_KEY))
			{
				return null;
			}

            string type = LoginSettings.GetString(LOGIN_METHOD_KEY, null);
            if(string.IsNullOrEmpty(type))
			{
				return null;
			}

			// Only exact, case-sensitive matches count. "Normal" maps to AccountType.Roulette, and
			// any unknown string gives null.
			if(type == GARBETIA_LOGIN_TYPE)
			{
				return (int)AccountType.Roulette;
			}
			else if(type == GUEST_LOGIN_TYPE)
			{
				return (int)AccountType.Guest;
			}
			else if(type == FACEBOOK_LOGIN_TYPE)
			{
                return (int)AccountType.Facebook;
			}
			else if(type == ODNOKLASSNIKI_LOGIN_TYPE)
			{
				return (int)AccountType.Odnoklassniki;
			}
			else
			{
				return null;
			}
		}
	}

    public string VRSpeechLanguage
    {
        get
        {
            return null;
        }
    }

    public int? VREnabled
    {
        get
        {
            return null;
        }
    }

	public int? EnableMultiview
	{ 
		get
		{
			// With no stored key but the flag set, the default is 1 when the account level reaches
			// RemoteConfig.MultiscreenLevelRestriction. For example, level 12 against a limit of
			// 10 gives 1. Because the flag is cleared afterwards, only the first read gets this
			// fallback.
			int? value = Settings.ContainsKey(MultiviewKey) || m_Upgrading ? 
                Settings.GetBoolean(MultiviewKey, (Account.instance.Info.Level >= RemoteConfig.MultiscreenLevelRestriction)) ? 1 : 0: (int?)null;
			m_Upgrading = false;
			return value;	
		}
	}

	public int? EnableCardHints
	{ 
		get
		{	
            return Settings.ContainsKey(CARD_HINTS_KEY) ? Settings.GetBoolean(CARD_HINTS_KEY, false) ? 1 : 0: (int?)null;		
		}
	}

    public int? EnableGifts
    {
        get
        {
            return null;
        }
    }

	public int? EnableFriendsOnlineStatuses
	{ 
		get
		{
			return Settings.ContainsKey(FRIENDS_STATUS_KEY) ? Settings.GetBoolean(FRIENDS_STATUS_KEY, false) ? 1 : 0 : (int?)null;		   
		}
	}

	public int? EnableVibration
	{ 
		get
		{
            return Settings.ContainsKey(VIBRATON_KEY) ? Settings.GetBoolean(VIBRATON_KEY, false) ? 1 : 0: (int?)null;		
		}
	}
}
