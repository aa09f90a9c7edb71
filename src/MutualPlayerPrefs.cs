/*
 * Reads and writes app settings through PlayerPrefsController, moving values over from a
 * platform-specific store the first time each one is read. Each public Get pairs a key with a
 * private property that asks m_PlatformInterface. The shared GetInt, GetString and GetFloat
 * helpers ask for that native value only when the key is absent, copy a non-null result under the
 * key, then read the key with the caller's default. Setters write only to PlayerPrefsController,
 * so once a key exists the native value is no longer read.
 */
using System;
using UnityEngine;

public class MutualPlayerPrefs
{
	public const string USE_BONUS_KEY = "UseBonus";
	public const string AUTH_TOKEN_KEY = "AuthToken";
	public const string SFX_VOLUME_KEY = "m_EffectVol";
	public const string LOGIN_KEY = "Login";
	public const string PASSWORD_KEY = "Password";
	public const string LOGIN_TYPE_KEY = "LoginType";
	public const string SPEECH_LANGUAGE_KEY = "SpeechLanguage";
	public const string ENABLE_SPEECH_KIT_KEY = "EnableSpeechKit";
	public const string ENABLE_MULTIVIEW = "EnableMultiview";
	public const string ENABLE_CARD_HINTS_KEY = "EnableCardHints";
	public const string ENABLE_GIFTS_KEY = "ENABLE_GIFTS";
	public const string ENABLE_FRIENDS_ONLINE_STATUSES_KEY = "EnableFriendsOnlineStatuses";
	public const string FIRST_LAUNCH_WITH_OLD_PREFS = "FirstLaunchWithOldPrefs";
	public const string POKER_TABLE_DIFFICULTY = "POKER_TABLE_DIFFICULTY";
	public const string POKER_TABLE_CATEGORY = "POKER_DESK_CATEGORY";
	public const string ENABLE_VIBRATION_KEY = "EnableVibration";
	/// <summary>
	/// The native store that values are copied from. The static constructor sets it, and every
	/// private property returns null when it is null, which makes the Get helpers fall back to the
	/// caller's default.
	/// </summary>
	private static IMutualPlayerPrefs m_PlatformInterface;
	/// <summary>
	/// The int and float getters return nullable values, so "no native value" is told apart from a
	/// real 0. The string getter uses null the same way.
	/// </summary>
	private delegate int? GetIntDelegate();
	private delegate string GetStringDelegate();
	private delegate float? GetFloatDelegate();
    /// <summary>
    /// Runs before any static member is first used, so the interface is set before any Get call
    /// reaches a property.
    /// </summary>
    static MutualPlayerPrefs()
    {
        m_PlatformInterface = new AndroidMutualPlayerPrefs();
    }

    public MutualPlayerPrefs()
    {
    }

	public static int GetUseBonus(int _DefaultValue)
	{
		// Example: with no UseBonus key and a native value of 1, the value 1 is written under
		// UseBonus and returned. If the native value is null, nothing is written and _DefaultValue
		// is returned.
		return MutualPlayerPrefs.GetInt(MutualPlayerPrefs.USE_BONUS_KEY, _DefaultValue, () => MutualPlayerPrefs.BonusEarned);
	}

	public static void SetUseBonus(int _Value)
	{
		PlayerPrefsController.SetInt(MutualPlayerPrefs.USE_BONUS_KEY, _Value);
	}

	public static string GetAuthToken(string _Defaultvalue)
	{
		return MutualPlayerPrefs.GetString(MutualPlayerPrefs.AUTH_TOKEN_KEY, _Defaultvalue, () => MutualPlayerPrefs.AuthToken);
	}

	public static void SetAuthToken(string _Value)
	{
		PlayerPrefsController.SetString(MutualPlayerPrefs.AUTH_TOKEN_KEY, _Value);
	}

	public static float GetVolume(float _DefaultValue)
	{
		return MutualPlayerPrefs.GetFloat(MutualPlayerPrefs.SFX_VOLUME_KEY, _DefaultValue, () => MutualPlayerPrefs.Volume);
	}

	public static void SetVolume(float _Value)
	{
		PlayerPrefsController.SetFloat(MutualPlayerPrefs.SFX_VOLUME_KEY, _Value);
	}

	public static string GetLogin(string _DefaultValue)
	{
		return MutualPlayerPrefs.GetString(MutualPlayerPrefs.LOGIN_KEY, _DefaultValue, () => MutualPlayerPrefs.Login);
	}

	public static void SetLogin(string _Value)
	{
		PlayerPrefsController.SetString(MutualPlayerPrefs.LOGIN_KEY, _Value);
	}

	public static string GetPassword(string _DefaultValue)
	{
		// Within this class, the password key is filled only from the native value, and
		// DeleteFirstLaunchWithOldPrefs removes it.
		return MutualPlayerPrefs.GetString(MutualPlayerPrefs.PASSWORD_KEY, _DefaultValue, () => MutualPlayerPrefs.Password);
	}

	public static int GetPokerTableDifficulty(int _DefaultValue)
	{
		return MutualPlayerPrefs.GetInt(MutualPlayerPrefs.POKER_TABLE_DIFFICULTY, _DefaultValue, () => MutualPlayerPrefs.PokerTableDifficulty);
	}

	public static void SetPokerTableDifficulty(int _Value)
	{
		PlayerPrefsController.SetInt(MutualPlayerPrefs.POKER_TABLE_DIFFICULTY, _Value);
	}

	public static int GetPokerDeskCategory(int _DefaultValue)
	{
		return MutualPlayerPrefs.GetInt(MutualPlayerPrefs.POKER_TABLE_CATEGORY, _DefaultValue, () => MutualPlayerPrefs.PokerDeskCategory);
	}

	public static void SetPokerDeskCategory(int _Value)
	{
		PlayerPrefsController.SetInt(MutualPlayerPrefs.POKER_TABLE_CATEGORY, _Value);
	}

	public static bool UnityPrefsHasLoginType()
	{
		// Checks the stored key directly. It skips the native lookup that GetLoginType would run,
		// and it does not set the first-launch flag.
		return PlayerPrefsController.HasKey(MutualPlayerPrefs.LOGIN_TYPE_KEY);
	}

	public static string GetLoginType(string _DefaultValue)
	{
		// A native login type found while the key is absent is stored as text. Reading it also
		// sets FIRST_LAUNCH_WITH_OLD_PREFS to 1.
		return MutualPlayerPrefs.GetString(MutualPlayerPrefs.LOGIN_TYPE_KEY, _DefaultValue, () => MutualPlayerPrefs.LoginType);
	}

	public static void SetLoginType(string _Value)
	{
		PlayerPrefsController.SetString(MutualPlayerPrefs.LOGIN_TYPE_KEY, _Value);
	}

	public static string GetVRSpeechLanguage(string _DefaultValue)
	{
		return MutualPlayerPrefs.GetString(MutualPlayerPrefs.SPEECH_LANGUAGE_KEY, _DefaultValue, () => MutualPlayerPrefs.VRSpeechLanguage);
	}

	public static void SetVRSpeechLanguage(string _Value)
	{
		PlayerPrefsController.SetString(MutualPlayerPrefs.SPEECH_LANGUAGE_KEY, _Value);
	}

	public static int GetVREnabled(int _DefaultValue)
	{
		return MutualPlayerPrefs.GetInt(MutualPlayerPrefs.ENABLE_SPEECH_KIT_KEY, _DefaultValue, () => MutualPlayerPrefs.VREnabled);
	}

	public static void SetVREnabled(int _Value)
	{
		PlayerPrefsController.SetInt(MutualPlayerPrefs.ENABLE_SPEECH_KIT_KEY, _Value);
	}

	public static int GetEnableMultiview(int _DefaultValue)
	{
		return MutualPlayerPrefs.GetInt(MutualPlayerPrefs.ENABLE_MULTIVIEW, _DefaultValue, () => MutualPlayerPrefs.EnableMultiview);
	}

	public static void SetEnableMultiview(int _Value)
	{
		PlayerPrefsController.SetInt(MutualPlayerPrefs.ENABLE_MULTIVIEW, _Value);
	}

	public static int GetEnableCardHints(int _DefaultValue)
	{
		return MutualPlayerPrefs.GetInt(MutualPlayerPrefs.ENABLE_CARD_HINTS_KEY, _DefaultValue, () => MutualPlayerPrefs.EnableCardHints);
	}

	public static void SetEnableCardHints(int _Value)
	{
		PlayerPrefsController.SetInt(MutualPlayerPrefs.ENABLE_CARD_HINTS_KEY, _Value);
	}

	public static int GetEnableGifts(int _DefaultValue)
	{
		return MutualPlayerPrefs.GetInt(MutualPlayerPrefs.ENABLE_GIFTS_KEY, _DefaultValue, () => MutualPlayerPrefs.EnableGifts);
	}

	public static void SetEnableGifts(int _Value)
	{
		PlayerPrefsController.SetInt(MutualPlayerPrefs.ENABLE_GIFTS_KEY, _Value);
	}

	public static int GetEnableFriendsOnlineStatuses(int _DefaultValue)
	{
		return MutualPlayerPrefs.GetInt(MutualPlayerPrefs.ENABLE_FRIENDS_ONLINE_STATUSES_KEY, _DefaultValue, () => MutualPlayerPrefs.EnableFriendsOnlineStatuses);
	}

	public static void SetEnableFriendsOnlineStatuses(int _Value)
	{
		PlayerPrefsController.SetInt(MutualPlayerPrefs.ENABLE_FRIENDS_ONLINE_STATUSES_KEY, _Value);
	}

	public static int GetEnableVibration(int _DefaultValue)
	{
		return MutualPlayerPrefs.GetInt(MutualPlayerPrefs.ENABLE_VIBRATION_KEY, _DefaultValue, () => MutualPlayerPrefs.EnableVibration);
	}

	public static void SetEnableVibration(int _Value)
	{
		PlayerPrefsController.SetInt(MutualPlayerPrefs.ENABLE_VIBRATION_KEY, _Value);
	}

	public static bool GetFirstLaunchWithOldPrefs(bool _DefaultValue)
	{
		// The flag is stored as an int. Convert.ToInt32 turns the bool default into 1 or 0, and
		// only a stored 1 reads as true.
		return PlayerPrefsController.GetInt(FIRST_LAUNCH_WITH_OLD_PREFS, Convert.ToInt32(_DefaultValue)) == 1;
	}
	/// <summary>
	/// Removes the stored password as well as the flag. GetPassword then finds no key and asks the
	/// native store again.
	/// </summary>
	public static void DeleteFirstLaunchWithOldPrefs()
	{
		PlayerPrefsController.DeleteKey(PASSWORD_KEY);
		PlayerPrefsController.DeleteKey(FIRST_LAUNCH_WITH_OLD_PREFS);
	}

	/// <summary>
	/// Stored values win: the native getter runs only when the key is missing, and a non-null
	/// native value is written before the final read. A null getter or a null native value leaves
	/// the key absent, so the next call tries the native store again.
	/// </summary>
	private static int GetInt(string _Key, int _DefaultValue, GetIntDelegate _Getter)
	{
		Print.Log("[MPP] GetInt " + _Key);
		if (PlayerPrefsController.HasKey(_Key))
		{
			Print.Log("[MPP] has unity key");
		}
		else
		{
			int? value = (_Getter == null) ? null : _Getter();
			Print.Log("[MPP] native value: " + ((value == null) ? "null" : value.ToString()));
			if (value != null)
			{
				Print.Log("[MPP] override unity value: " + value.ToString());
				PlayerPrefsController.SetInt(_Key, value.Value);
			}
		}
		// Reads after the possible write, so a copied value is returned in the same call instead
		// of the default.
		return PlayerPrefsController.GetInt(_Key, _DefaultValue);
	}

	/// <summary>
	/// Works like GetInt, but for strings. An empty native string is not null, so it is written
	/// like any other value.
	/// </summary>
	private static string GetString(string _Key, string _DefaultValue, GetStringDelegate _Getter)
	{
		Print.Log("[MPP] GetString " + _Key);
		if (PlayerPrefsController.HasKey(_Key))
		{
			Print.Log("[MPP] has unity key");
		}
		else
		{
			string value = (_Getter == null) ? null : _Getter();
			// Logs only whether a value exists, so token, login and password text stay out of the
			// log. The int and float helpers log the number itself.
			Print.Log("[MPP] native value: " + ((value == null) ? "null" : "present"));
			if (value != null)
			{
				Print.Log("[MPP] override unity value");
				PlayerPrefsController.SetString(_Key, value);
			}
		}
		return PlayerPrefsController.GetString(_Key, _DefaultValue);
	}

	/// <summary>
	/// Works like GetInt, but for floats. Example: a native volume of 0.5 with no stored key is
	/// written and 0.5 is returned.
	/// </summary>
	private static float GetFloat(string _Key, float _DefaultValue, GetFloatDelegate _Getter)
	{
		Print.Log("[MPP] GetFloat " + _Key);
		if (PlayerPrefsController.HasKey(_Key))
		{
			Print.Log("[MPP] has unity key");
		}
		else
		{
			float? value = (_Getter == null) ? null : _Getter();
			Print.Log("[MPP] native value: " + ((value == null) ? "null" : value.ToString()));
			if (value != null)
			{
				Print.Log("[MPP] override unity value: " + value.ToString());
				PlayerPrefsController.SetFloat(_Key, value.Value);
			}
		}
		return PlayerPrefsController.GetFloat(_Key, _DefaultValue);
	}

	/// <summary>
	/// Each private property passes on one native value, or gives null when there is no platform
	/// interface.
	/// </summary>
	private static int? BonusEarned
    {
        get 
		{
            return m_PlatformInterface != null ? m_PlatformInterface.BonusEarned : null;
        }
    }
	
	private static string AuthToken
	{
		get
		{
			return m_PlatformInterface != null ? m_PlatformInterface.AuthToken : null;
		}
	}


	
	private static string Login
	{
		get
		{
			return m_PlatformInterface != null ? m_PlatformInterface.Login : null;
		}
	}


	
	private static string Password
	{
		get
		{
			return m_PlatformInterface != null ? m_PlatformInterface.Password : null;
		}
	}

	private static float? Volume
	{
		get
		{
			return m_PlatformInterface != null ? m_PlatformInterface.Volume : null;
		}
	}


	
	private static int? PokerTableSeats
	{
		get
		{
			return m_PlatformInterface != null ? m_PlatformInterface.PokerTableSeats : null;
		}
	}


	
	private static int? PokerTableSpeed
	{
		get
		{
			return m_PlatformInterface != null ? m_PlatformInterface.PokerTableSpeed : null;
		}
	}


	
	private static int? PokerTableFull
	{
		get
		{
			return m_PlatformInterface != null ? m_PlatformInterface.PokerTableFull : null;
		}
	}


	
	/// <summary>
	/// Turns the native login type into a string by casting its numeric value to AccountType. Any
	/// non-null native value sets FIRST_LAUNCH_WITH_OLD_PREFS to 1 before the cast, so the flag is
	/// set even if the conversion then throws.
	/// </summary>
	private static string LoginType
	{
		get
		{
			var loginType = m_PlatformInterface != null ? m_PlatformInterface.LoginType : null;
			if (loginType != null)
			{
				try
				{
					PlayerPrefsController.SetInt(FIRST_LAUNCH_WITH_OLD_PREFS, 1);
					var type = (AccountType)loginType.Value;
					return type.ToString();
				}
				catch (Exception)
				{
					// A failed conversion gives null, so GetString writes nothing and returns the
					// caller's default.
					return null;
				}
			}
			return null;
		}
	}


	
	private static string VRSpeechLanguage
	{
		get
		{
			return m_PlatformInterface != null ? m_PlatformInterface.VRSpeechLanguage : null;
		}
	}


	
	private static int? VREnabled
	{
		get
		{
			return m_PlatformInterface != null ? m_PlatformInterface.VREnabled : null;
		}
	}


	
	private static int? EnableMultiview
	{
		get
		{
			return m_PlatformInterface != null ? m_PlatformInterface.EnableMultiview : null;
		}
	}


	
	private static int? EnableCardHints
	{
		get
		{
			return m_PlatformInterface != null ? m_PlatformInterface.EnableCardHints : null;
		}
	}


	
	private static int? EnableGifts
	{
		get
		{
			return m_PlatformInterface != null ? m_PlatformInterface.EnableGifts : null;
		}
	}


	
	private static int? EnableFriendsOnlineStatuses
	{
		get
		{
			return m_PlatformInterface != null ? m_PlatformInterface.EnableFriendsOnlineStatuses : null;
		}
	}

	private static int? PokerTableDifficulty
	{
		get
		{
			return m_PlatformInterface != null ? m_PlatformInterface.PokerTableDifficulty : null;
		}
	}

	private static int? PokerDeskCategory
	{
		get
		{
			return m_PlatformInterface != null ? m_PlatformInterface.PokerDeskCategory : null;
		}
	}

	private static int? PokerTableVIP
	{
		get
		{
			return m_PlatformInterface != null ? m_PlatformInterface.PokerTableVIP : null;
		}
	}


	
	private static int? EnableVibration
	{
		get
		{
			return m_PlatformInterface != null ? m_PlatformInterface.EnableVibration : null;
		}
	}
}
