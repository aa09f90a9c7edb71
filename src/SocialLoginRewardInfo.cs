/// <summary>
/// Decides whether the social login reward prompt may be shown, keeping a session counter and a
/// shown flag per account in player prefs under keys combined with the account ID. Init must run
/// first to load both values, since the fields otherwise start at zero and false. The counter grows
/// only while the prompt is unshown and the feature enabled, capped at int.MaxValue. CanShow also
/// needs a Facebook account with its registration bonus and at least two counted sessions.
/// </summary>
public class SocialLoginRewardInfo
{
	private bool m_Shown;

	private int m_SessionCount;

	private string SESSION_COUNT
	{
		get
		{
			return Utility.CombineKey("SOCIAL_LOGIN_REWARD_SESSION_COUNT", Account.instance.ID.ToString());
		}
	}

	private string SHOWN
	{
		get
		{
			return Utility.CombineKey("SOCIAL_LOGIN_REWARD_SHOWN", Account.instance.ID.ToString());
		}
	}

	public bool CanShow
	{
		get
		{
			return !IsShown && RemoteConfig.SocialLoginRewardEnabled && SocialManager.Instance != null && SocialManager.Instance.AccountType == AccountType.Facebook && Account.instance.HasFbRegBonus && SessionCount >= 2;
		}
	}

	private int SessionCount
	{
		get
		{
			return m_SessionCount;
		}
		set
		{
			PlayerPrefsController.SetInt(SESSION_COUNT, value);
			m_SessionCount = value;
		}
	}

	private bool IsShown
	{
		get
		{
			return m_Shown;
		}
		set
		{
			PlayerPrefsController.SetInt(SHOWN, value ? 1 : 0);
			m_Shown = value;
		}
	}

	public SocialLoginRewardInfo()
	{
	}

	public void Init()
	{
		m_SessionCount = PlayerPrefsController.GetInt(SESSION_COUNT, 0);
		m_Shown = (PlayerPrefsController.GetInt(SHOWN, 0) == 1);
	}

	public void IncreaseLoginCounter()
	{
		if (!IsShown && RemoteConfig.SocialLoginRewardEnabled && SessionCount < int.MaxValue)
		{
			SessionCount++;
		}
	}

	public void Shown()
	{
		IsShown = true;
	}
}
