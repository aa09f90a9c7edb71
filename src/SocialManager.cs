using System;
using Network.Packets;
using Promises;
using UnityEngine;

/// <summary>
/// The social network the game signs in with (one per run, made by GameManager at start): its
/// name and account type, the game login through it, the follow-up of a new account, and links
/// opened on its behalf.
/// </summary>
public abstract class SocialManager : MonoBehaviour
{
	//====================================================
	// Properties
	//====================================================
	public static SocialManager Instance { get; private set; }

	public abstract AccountType AccountType { get; }

	public abstract string SocialName { get; }

	/// <summary>
	/// The chips the server gives for the first sign-in through this network.
	/// </summary>
	public long Bonus
	{
		get { return Account.instance.FBBonus; }
	}

	//====================================================
	// Public functions
	//====================================================
	/// <summary>
	/// Makes the manager of the given network; only Facebook has one, so any other leaves Instance
	/// as it was.
	/// </summary>
	public static void CreateInstance(WebPlatform _Platform)
	{
		if (Instance != null)
			return;

		switch (_Platform)
		{
			case WebPlatform.FACEBOOK:
				Instance = Utility.CreateObject<FBSDKSocialManager>(null, "SocialManager");
				break;
			default:
				Print.LogWarning("SocialManager: no social network for " + _Platform);
				break;
		}
	}

	/// <summary>
	/// Signs in to the network, then to the game with its token.
	/// </summary>
	public abstract Promise<Login.ResponseArgs> GameLogin(bool _RecieveEmails);

	/// <summary>
	/// Called when the game made a new account linked to this network.
	/// </summary>
	public abstract void OnCreateAccount(Login.ResponseArgs _Response);

	/// <summary>
	/// Leaves the current session for a new login screen and signs in through the network; once
	/// signed in the tables reopen as after the login screen's own login.
	/// </summary>
	public void ReloginWithSocial()
	{
		MenuLogin.Instantiate(false, false);
		UISplash.Instantiate();
		Promise<Login.ResponseArgs> login = LoginManager.Instance.SocialLogin(true);
		login.OnSuccess((Login.ResponseArgs _Response) => LoginManager.Instance.OnLoginSuccess(_Response.Tables));
		login.OnFail((string _Error) =>
		{
			Print.LogWarning("Social relogin failed: " + _Error);
			UISplash.DestroyInstance(false, null);
		});
		login.OnCancel((string _Error) => UISplash.DestroyInstance(false, null));
	}

	/// <summary>
	/// Opens a link in the system browser (or the app it names), then runs the callback.
	/// </summary>
	public virtual void OpenUrl(string _Url, bool _OpenOutside, Action _CallBack = null)
	{
		if (!string.IsNullOrEmpty(_Url))
			Application.OpenURL(_Url);
		if (_CallBack != null)
			_CallBack();
	}

	//====================================================
	// Unity
	//====================================================
	protected virtual void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}
}
