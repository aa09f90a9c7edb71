/*
 * Shows the login screen. It first tears down the rest of the menu state and the network session,
 * then either builds a manual credential form or starts an automatic login, depending on
 * LoginManager's workflow. Every login path (credentials, guest, social, auto) yields a promise
 * that CommonLogin wires up. It adds a connecting splash, failure and cancel handlers that show an
 * error or open a reconnect dialog, and success handlers that offer an update and pass the tables
 * to LoginManager. Two static flags, shared across instances, coordinate the reconnect dialog
 * opened by Relogin with the next attach of this node.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Promises;

public class MenuLogin : MultiviewNode
{
	/// <summary>
	/// Passed as the first argument of UISplash.SetProgressRange when the connecting splash opens.
	/// </summary>
	private const float LOGIN_PROGRESS_LIMIT = 0.5f;

	/// <summary>
	/// LoginFailed treats this error value as "no error": the message area is hidden instead of
	/// showing it.
	/// </summary>
	public const string USER_CANCELLED_LOGIN = "USER_CANCELLED_LOGIN";

	/// <summary>
	/// True while Relogin's dialog is waiting. Both Instantiate and Relogin return immediately
	/// while it is set, so only the dialog button can restart the login.
	/// </summary>
	private static bool m_WaitForManualRelogin = false;
	/// <summary>
	/// When true, OnAttachView does nothing, so the screen Relogin attaches stays blank behind its
	/// dialog instead of starting a login.
	/// </summary>
	private static bool m_StopDefaultLoginType = false;

	private UITextField m_LoginField;
	private UITextField m_PassField;

	private UINode m_MoveGroup;
	private UIButton m_LoginPoker;

	private UINode m_ErrorGroup;
	private UIText m_ErrorText;

	/// <summary>
	/// Lets UpdateErrorMessage build the form lazily, and only once.
	/// </summary>
	private bool m_ViewCreated;

	private string m_Login = string.Empty;
	private string m_Password = string.Empty;
	/// <summary>
	/// Set by the privacy policy checkbox callback and forwarded to every login request.
	/// </summary>
	private bool m_RecieveEmails = true;

	/// <summary>
	/// Resets all menus, managers and the connection, logs out, and attaches a fresh MenuLogin.
	/// Attaching runs OnAttachView, which starts the login workflow.
	/// </summary>
	public static void Instantiate(bool _AutoLogin, bool _Quit, string _Reason = null)
	{
		if (m_WaitForManualRelogin)
		{
			return;
		}
		TableManager.Instance.StopLoadingTables();
		Print.Log("MenuLogin Instantiate: Autologin = " + _AutoLogin.ToString());
		MultiviewManager.Instance.StopAllCoroutines();
		MenuMain.DestroyInstance();
		MenuStore.DestroyInstance();
		MenuFriends.DestroyInstance();
		MenuSignals.DestroyInstance();
		MenuSettingsHelp.DestroyInstances();
		MenuProfile.DestroyInstance();
		MenuTournaments.DestroyInstance();
		UIMultiviewTutorial.KillTutorial(true);
		MenuLobby.DestroyInstance();
		UIDialogGiftsShop.DestroyInstance();
		UIProcessing.DestroyInstance();
		UIBlurredLoader.DestroyInstance();
		UISlotsLoader.DestroyInstance();
		NotificationManager.instance.Reset();
		FriendOnlineManager.Instance.Reset();
		SlotsTextureManager.Instance.Reset();
		// The &= can only clear the auto-login flag, never set it. If Account.AutoLogin is already
		// false, passing true leaves it false.
		Account.AutoLogin &= _AutoLogin;
		Account.instance.DoLogout(_Quit, _Reason);
		Account.instance.Status = AccountStatus.Disconnect;
		GameClient.instance.Disconnect(_Quit);
		GameClient.instance.ClearRequests();
		GameClient.instance.ClearEvents();
		UISplash.HardRemove();

		MenuUtils.DetachAllAndAttachNew<MenuLogin>(MultiviewSlot.TOP_LEFT);
	}

	/// <summary>
	/// Replaces the session with a blank login screen and shows a modal dialog with _Error as its
	/// text. The dialog's single button clears both flags and calls Instantiate again, and this
	/// time the default workflow runs.
	/// </summary>
	public static void Relogin(string _Error = "MESSAGES_EVENT_CROSSLOGIN_TEXT", string _Reason = null)
	{
		if (m_WaitForManualRelogin)
		{
			return;
		}
		// Must be set before Instantiate so that the attach inside it skips the default login.
		m_StopDefaultLoginType = true;
		Instantiate(true, false, _Reason);
		// Set only after Instantiate, because Instantiate returns early while this flag is true.
		m_WaitForManualRelogin = true;
		UISplash.Instantiate();
		Action reloginAction = () =>
		{
			UISplash.DestroyInstance(false, null);
			m_WaitForManualRelogin = false;
			m_StopDefaultLoginType = false;
			Instantiate(true, false, _Reason);
		};
		UIContentButton[] buttons = new UIContentButton[]
		{
			new UIContentButton()
			{
				Text = Language.Get("MESSAGES_EVENT_CROSSLOGIN_BUTTON"),
				Delegate = reloginAction
			}
		};
		UIDialogText.Instantiate("CROSSLOGIN", Language.Get("MESSAGES_EVENT_CROSSLOGIN_TITLE"), Language.Get(_Error), buttons, UIPriority.Splash, false, false);
		StatisticManager.LogErrorMessage(_Error);
	}

	public override UIEventType SupportEvents
	{
		get
		{
			// Adds Input so that Escape presses reach OnProcessEvent.
			return base.SupportEvents | UIEventType.Input;
		}
	}

	/// <summary>
	/// Band from y 374 to y 634 in local coordinates. OnKeyboardRectChanged keeps this band above
	/// the on-screen keyboard.
	/// </summary>
	private Rect EssentialRect
	{
		get
		{
			return new Rect(0.0f, 374.0f, RectInLCS.width, 260.0f);
		}
	}

	public override void OnAttachView(MultiviewSlot _Slot, UINode _Group)
	{
		base.OnAttachView(_Slot, _Group);
		Print.Log("MenuLogin::OnAttachView");
		if (!m_StopDefaultLoginType)
		{
			if (LoginManager.Instance.Workflow == LoginManager.LoginWorkflow.Manual)
			{
				CreateView();
			}
			// Auto and OnlyAuto build no form here. A failure in Auto builds it through
			// UpdateErrorMessage, while OnlyAuto never builds it.
			if (LoginManager.Instance.Workflow == LoginManager.LoginWorkflow.Auto || LoginManager.Instance.Workflow == LoginManager.LoginWorkflow.OnlyAuto)
			{
				UISplash.Instantiate();
				CommonLogin(LoginManager.Instance.AutoLogin());
			}
		}
	}

	public override void OnDetachView()
	{
		base.OnDetachView();
		// Detaching destroys the object, so each Instantiate works with a new instance.
		GameObject.Destroy(gameObject);
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		base.OnProcessEvent(_Event);
		if (_Event.Type == UIEventType.Input && _Event.KeyCode == KeyCode.Escape)
		{
			Print.LogError("Catch escape");
			MenuUtils.TryExitFromApp();
			// Marks the event as used so Escape is handled only once.
			UseEvent(_Event);
		}
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		Create(UICamera.viewPort);
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		m_MoveGroup = null;
		m_LoginPoker = null;
		m_ErrorGroup = null;
		m_ErrorText = null;
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// An empty _Error hides the error group, and any other value shows it with that text. In
	/// OnlyAuto this does nothing, so no form ever appears.
	/// </summary>
	private void UpdateErrorMessage(string _Error)
	{
		if (LoginManager.Instance.Workflow == LoginManager.LoginWorkflow.OnlyAuto)
		{
			return;
		}
		if (!m_ViewCreated)
		{
			CreateView();
		}
		if (!string.IsNullOrEmpty(_Error))
		{
			if (m_ErrorGroup.IsNotNULL())
			{
				m_ErrorGroup.gameObject.SetActive(true);
			}
			if (m_ErrorText.IsNotNULL())
			{
				m_ErrorText.Text = _Error;
			}
		}
		else if (m_ErrorGroup.IsNotNULL())
		{
			m_ErrorGroup.gameObject.SetActive(false);
		}
	}

	private void LoginSplash()
	{
		UISplash.Instantiate(Language.Get("GENERAL_CONNECT_TO_SERVER"));
		UISplash.SetProgressRange(LOGIN_PROGRESS_LIMIT, 3.0f, 0.1f);
	}

	private void PokerLogin()
	{
		CommonLogin(LoginManager.Instance.PokerLogin(m_Login, m_Password, m_RecieveEmails));
	}

	private void GuestLogin()
	{
		CommonLogin(LoginManager.Instance.GuestLogin(m_RecieveEmails));
	}

	private void SocialLogin()
	{
		CommonLogin(LoginManager.Instance.SocialLogin(m_RecieveEmails));
	}

	/// <summary>
	/// Registers every handler on the promise. For success, LoginCheckUpdate is registered before
	/// LoginSuccess. In OnlyAuto the splash is not destroyed on failure or cancel, because
	/// LoginCancelled has already gone through Relogin, which puts up its own splash.
	/// </summary>
	private void CommonLogin(Promise<Network.Packets.Login.ResponseArgs> _LoginPromise)
	{
		Print.Log("Common login");
		LoginSplash();
		_LoginPromise.OnFail((string _Error) =>
		{
			LoginFailed(_Error);
			if (LoginManager.Instance.Workflow != LoginManager.LoginWorkflow.OnlyAuto)
			{
				UISplash.DestroyInstance(false, null);
			}
		});
		_LoginPromise.OnCancel((string _Error) =>
		{
			// The node may already be destroyed, for example when Instantiate has replaced it
			// before the cancel arrives.
			if (this.IsNULL())
			{
				return;
			}
			LoginCancelled();
			if (LoginManager.Instance.Workflow != LoginManager.LoginWorkflow.OnlyAuto)
			{
				UISplash.DestroyInstance(false, null);
			}
		});
		_LoginPromise.OnSuccess(LoginCheckUpdate);
		_LoginPromise.OnSuccess(LoginSuccess);
		_LoginPromise.OnSuccess(() =>
		{
			Print.Log("Login success");
		});
		_LoginPromise.OnFail((string _Error) =>
		{
			Print.LogError("Login fail: " + _Error);
		});
		_LoginPromise.OnCancel((string _Error) =>
		{
			Print.LogError("Login cancel: " + _Error);
		});
	}

	/// <summary>
	/// Shows an update dialog only when the response carries an update path. For an essential
	/// update both buttons quit the app. Otherwise Cancel only closes the dialog.
	/// </summary>
	private void LoginCheckUpdate(Network.Packets.Login.ResponseArgs _Response)
	{
		if (_Response != null && !string.IsNullOrEmpty(_Response.UpdatePath))
		{
			UIDialogText.Instantiate
			(
				UIDialogModal.DEFAULT_ID,
				Language.Get("LOGIN_NEW_VERSION_TITLE"),
				Language.Format(_Response.EssentialUpdate ? "LOGIN_NEW_VERSION_ESSENTIAL_TEXT" : "LOGIN_NEW_VERSION_TEXT", AppConfig.LOCALIZED_TITLE_NAME),
				new UIContentButton[]
				{
					new UIContentButton()
					{
						Text = Language.Get("MENU_BASE_OPENURL_CANCEL"),
						Delegate = () =>
						{
							if (_Response.EssentialUpdate)
							{
								GameManager.ApplicationQuit();
							}
						}
					},
					new UIContentButton()
					{
						Text = Language.Get("UPDATE"),
						Type = UIContentButton.ButtonType.Positive,
						Delegate = () =>
						{
							Application.OpenURL(_Response.UpdatePath);
							if (_Response.EssentialUpdate)
							{
								GameManager.ApplicationQuit();
							}
						}
					}
				},
				false,
				UIPriority.Dialog,
				UIDialog.BehaviourType.HideIfHidden,
				false
			);
		}
	}

	/// <summary>
	/// Passes the tables to LoginManager only when both the response and its tables are present. A
	/// missing response or missing tables only logs an error.
	/// </summary>
	private void LoginSuccess(Network.Packets.Login.ResponseArgs _Response)
	{
		if (_Response == null)
		{
			Print.LogError("LoginSuccess: _Response is null!");
			return;
		}
		if (_Response.Tables == null)
		{
			Print.LogError("LoginSuccess: _Response.Tables is null!");
			return;
		}
		LoginManager.Instance.OnLoginSuccess(_Response.Tables);
	}

	/// <summary>
	/// LoginCancelled runs first and sets the generic error. The line after it then overrides the
	/// message: a null or empty error shows the generic text, USER_CANCELLED_LOGIN hides the
	/// message, and any other error is shown as is. The metric records the raw error.
	/// </summary>
	private void LoginFailed(string _Error)
	{
		LoginCancelled();
		UpdateErrorMessage
			(string.IsNullOrEmpty(_Error) ? Language.Get("ERROR_CANT_CONNECT_TO_SERVER") : _Error == USER_CANCELLED_LOGIN ? string.Empty : _Error);
		MetricsManager.LogMetric(MetricsEventType.LOGIN_ERROR, new Dictionary<string, object>()
		{
			{ "text", _Error ?? string.Empty },
		});
		StatisticManager.LogApplicationLoaded("login");
	}

	private void LoginCancelled()
	{
		Print.Log("[MenuLogin] Login cancelled");
		// In OnlyAuto there is no form to show an error on, so the reconnect dialog is opened
		// instead.
		if (LoginManager.Instance.Workflow == LoginManager.LoginWorkflow.OnlyAuto)
		{
			ConnectionFailedDialog();
		}
		UpdateErrorMessage(Language.Get("ERROR_CANT_CONNECT_TO_SERVER"));
	}

	/// <summary>
	/// Lays out the form in local coordinates, centered on RectInLCS.width. The social button sits
	/// at x = width/2 − 241 and the guest button at x = width/2 + 12. For width 1024 that gives 271
	/// and 524. Without a social provider the guest button moves to their midpoint, 397.5.
	/// </summary>
	private void CreateView()
	{
		UISplash.HardRemove();
		m_Login = Account.instance.Login;
		UIUtils.CreateBackground(this, UIUtils.EBackroundType.Main);
		m_MoveGroup = UINode.Create(this, "move_group", RectInLCS, false);
		Rect titleBounds = new Rect(0.0f, 10.0f, RectInLCS.width, 70.0f);
		UIText.Create(m_MoveGroup, "title", titleBounds, Language.Get("LOGIN_TITLE"), UIRender.GetStyle("menu_login_title"));
		ILoginInterfaceProvider loginInterface = SocialManager.Instance as ILoginInterfaceProvider;
		string socialButtonLabel = loginInterface != null ? loginInterface.LoginLabel : string.Empty;
		string guestButtonLabel = Language.Get("LOGIN_GUEST");
		UIStyle labelStyle = UIRender.GetStyle("button_login_label");
		RectOffset padding = labelStyle.Padding;
		float maxWidth = 231 - padding.horizontal;
		float maxHeight = 261 - padding.vertical;
		// One style is fitted to both labels inside the 231×261 button area minus padding, so the
		// two buttons share the same label style.
		labelStyle = labelStyle.GetFitStyle(new[] { socialButtonLabel, guestButtonLabel }, maxWidth, maxHeight);
		Rect socialButtonBounds = new Rect(RectInLCS.width * 0.5f - 262 + 6 + 15, 85, 231, 261);

		if (loginInterface != null)
		{
			UIButton.Create(m_MoveGroup, "button_social", socialButtonBounds, true, true, false, string.Empty, (_GroupNode) =>
			{
				UIImage.Create(_GroupNode, "button_social_icon", _GroupNode.RectInLCS, UIRender.GetStyle(loginInterface.LoginIcon));
				UIText.Create(_GroupNode, "button_social_label", _GroupNode.RectInLCS, socialButtonLabel, labelStyle);

			}, loginInterface.LoginButton, SocialLogin, UIButtonHoverModificator.AppearingEffect).BecomeFocusController(m_MoveGroup.UniqueID);

			// The bonus sticker and its three text lines are drawn only when the social bonus is
			// non-zero. They share the sticker's x position and stack at y 76, 40, 123 and 158.
			if (SocialManager.Instance.Bonus != 0)
			{
				UIStyle stickerStyle = UIRender.GetStyle("facebook_bonus_sticker");
				UIStyle smallTextStyle = UIRender.GetStyle("facebook_bonus_small_text");
				UIStyle bigTextStyle = UIRender.GetStyle("facebook_bonus_big_text");
				UIStyle bonusTextStyle = UIRender.GetStyle("facebook_bonus_bonus_text");
				string bonusText = Utility.ToDisplayCurrencyString(SocialManager.Instance.Bonus, false, false, false);
				UISize stickerSize = stickerStyle.SpriteSize;
				float stickerOffsetX = -171;
				UIImage.Create(m_MoveGroup, "bonus_sticker",
					new Rect(RectInLCS.width * 0.5f - 262 + stickerOffsetX, 76, stickerSize.width, stickerSize.height), stickerStyle);
				UIText.Create(m_MoveGroup, "bonus_text1", stickerStyle.Padding
					.Remove(new Rect(RectInLCS.width * 0.5f - 262 + stickerOffsetX, 40, stickerSize.width, stickerSize.height)),
					Language.Get("LOGIN_FACEBOOK_BONUS_TEXT1"), smallTextStyle);
				UIText.Create(m_MoveGroup, "bonus_text2", stickerStyle.Padding
					.Remove(new Rect(RectInLCS.width * 0.5f - 262 + stickerOffsetX, 123, stickerSize.width, stickerSize.height)),
					bonusText, bonusTextStyle);
				UIText.Create(m_MoveGroup, "bonus_text3", stickerStyle.Padding
					.Remove(new Rect(RectInLCS.width * 0.5f - 262 + stickerOffsetX, 158, stickerSize.width, stickerSize.height)),
					Language.Get("LOGIN_FACEBOOK_BONUS_TEXT2"), bigTextStyle);
			}
		}

		Rect guestButtonBounds = new Rect(RectInLCS.width * 0.5f - 9 + 6 + 15, 85, 231, 261);
		UIButton.Create(m_MoveGroup, "button_guest",
			loginInterface != null ? guestButtonBounds : new Rect((guestButtonBounds.x + socialButtonBounds.x) / 2.0f, 85, 231, 261),
			true, true, false, string.Empty, (_GroupNode) =>
		{
			UIImage.Create(_GroupNode, "button_guest_icon", _GroupNode.RectInLCS, UIRender.GetStyle("button_login_guest_icon"));
			UIText.Create(_GroupNode, "button_guest_label", _GroupNode.RectInLCS, guestButtonLabel, labelStyle);

		}, UIRender.GetStyle("button_login_guest"), GuestLogin, UIButtonHoverModificator.AppearingEffect).BecomeFocusController(m_MoveGroup.UniqueID);

		// Moves every row of the credential block up by 42.
		float loginYOffset = 42;
		UIImage.Create(m_MoveGroup, "fields_image",
			new Rect(0.5f * RectInLCS.width - 242, 415 - loginYOffset, 481, 112), UIRender.GetStyle("textfield_two_lines"));
		m_LoginField = UITextField.Create(m_MoveGroup, "fields_login",
			new Rect(0.5f * RectInLCS.width - 242, 415 - loginYOffset, 480, 53), m_Login, Language.Get("LOGIN_EMAIL"),
			UIRender.GetStyle("textfield_email"), 255, true, UIKeyboardType.Email, true, false);
		m_PassField = UIPassField.Create(m_MoveGroup, "fields_password",
			new Rect(RectInLCS.width * 0.5f - 242, 470 - loginYOffset, 480, 55), m_Password, Language.Get("LOGIN_PASSWORD"), UIRender.GetStyle("textfield_password"), 255, true, UIKeyboardType.Password);
		m_LoginField.TextChanged += (_Text) =>
		{
			m_Login = _Text;
			UpdateLoginCondition();
		};
		m_PassField.TextChanged += (_Text) =>
		{
			m_Password = _Text;
			UpdateLoginCondition();
		};
		// Confirming the email field moves focus to the password field. Confirming the password
		// submits only when the login button's condition currently allows it.
		m_LoginField.EditingEndedChangesConfirmed += a =>
		{
			m_PassField.StartEditing();
		};
		m_PassField.EditingEndedChangesConfirmed += a =>
		{
			if (m_LoginPoker.Condition)
			{
				PokerLogin();
			}
		};
		// The two fields hand control back and forth to each other.
		m_LoginField.ControlSwitchRequested += m_PassField.StartEditing;
		m_PassField.ControlSwitchRequested += m_LoginField.StartEditing;
		m_LoginField.BecomeFocusController(m_MoveGroup.UniqueID);
		m_PassField.BecomeFocusController(m_MoveGroup.UniqueID);
		m_LoginField.KeyboardRectChanged += OnKeyboardRectChanged;
		m_PassField.KeyboardRectChanged += OnKeyboardRectChanged;
		UIButton.Create(m_MoveGroup, "button_forgot", new Rect(RectInLCS.width * 0.5f + 259, 470 - loginYOffset, 202, 52), Language.Get("LOGIN_FORGOT_PASSWORD"),
			UIRender.GetStyle("button_forgot_password"), () =>
			{
				UIDialogResetPassword.Instantiate();

			}, UIButtonHoverModificator.DarkeningEffect).BecomeFocusController(m_MoveGroup.UniqueID);
		UIButton.Create(m_MoveGroup, "button_register", new Rect(RectInLCS.width * 0.5f - 5 + 15, 548 - loginYOffset, 228, 51),
			true, false, false, Language.Get("LOGIN_REGISTER_BUTTON"), UIContentButton.ButtonType.Neutral.ToStyle(), MenuRegister.Instantiate, UIButtonHoverModificator.AppearingEffect).BecomeFocusController(m_MoveGroup.UniqueID);
		m_LoginPoker = UIButton.Create(m_MoveGroup, "button_login", new Rect(RectInLCS.width * 0.5f - 248 - 5 + 15, 548 - loginYOffset, 228, 51),
			true, false, false, Language.Get("LOGIN_LOGIN_BUTTON"), UIContentButton.ButtonType.Positive.ToStyle(), PokerLogin, UIButtonHoverModificator.AppearingEffect);
		m_LoginPoker.BecomeFocusController(m_MoveGroup.UniqueID);

		UIUtils.CreatePrivacyPolicy(m_MoveGroup, new Rect(0.0f, 570, RectInLCS.width, 0.0f), (_RecieveEmails) =>
		{
			m_RecieveEmails = _RecieveEmails;
		});

		// The error area sits to the left of the input fields and stays hidden until
		// UpdateErrorMessage is given a non-empty error.
		m_ErrorGroup = UINode.Create(m_MoveGroup, "error_group", new Rect(RectInLCS.width * 0.5f - 473, 397 - loginYOffset, 227, 142), false);
		UIStyle errorIconStyle = UIRender.GetStyle("error_icon");
		UIImage.Create(m_ErrorGroup, "error_icon", new Rect(0, 0, 227, errorIconStyle.SpriteSize.height), errorIconStyle);
		m_ErrorText = UIText.Create(m_ErrorGroup, "error_label", new Rect(0, errorIconStyle.SpriteSize.height, 227, 142 - errorIconStyle.SpriteSize.height),
			string.Empty, UIRender.GetStyle("error_label"));
		// Must be set before UpdateErrorMessage runs, otherwise that call would run CreateView
		// again.
		m_ViewCreated = true;
		UpdateLoginCondition();
		UpdateErrorMessage(string.Empty);
	}

	/// <summary>
	/// Enables the login button only when both fields are non-empty and the login is a valid email
	/// address. Otherwise the button is dimmed to 70% alpha.
	/// </summary>
	private void UpdateLoginCondition()
	{
		bool loginCondition = !string.IsNullOrEmpty(m_Login) && !string.IsNullOrEmpty(m_Password) && Utility.IsEmailAddressValid(m_Login);
		if (m_LoginPoker.IsNotNULL())
		{
			m_LoginPoker.Condition = loginCondition;
			m_LoginPoker.Color = loginCondition ? Color.white : new Color(1, 1, 1, 0.7f);
		}
	}

	/// <summary>
	/// Shifts the form by the keyboard's top y minus 634, the bottom of EssentialRect, clamped to
	/// the range −374 to 0. A keyboard top at 400 gives −234, so the form moves up 234. A top at
	/// 700 gives +66, which clamps to 0. A top at 100 gives −534, which clamps to −374.
	/// </summary>
	private void OnKeyboardRectChanged(Rect _Rect)
	{
		if (m_MoveGroup.IsNotNULL())
		{
			m_MoveGroup.Offset = new Vector2(m_MoveGroup.Offset.x, Mathf.Clamp(_Rect.y - EssentialRect.yMax, -EssentialRect.y, 0.0f));
		}
	}

	/// <summary>
	/// Used only in OnlyAuto, where it opens the reconnect dialog with the generic connection
	/// error.
	/// </summary>
	private void ConnectionFailedDialog()
	{
		Relogin("ERROR_CANT_CONNECT_TO_SERVER");
	}
}
