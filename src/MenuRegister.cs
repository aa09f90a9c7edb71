/*
 * Runs the account-registration screen: it collects an email, a password and a confirmation,
 * creates the profile on the server, then logs in with the same credentials. Pressing the register
 * button connects the client, and the connection events then drive the flow through m_State. In
 * REGISTER a successful connection sends CreateProfile, and a failure shows an error. After the
 * profile is created the state moves to LOGIN, where a reconnect resends queued requests and a
 * failed connection retries after two seconds. Any cancel or failure tears down the connection and
 * returns the state to REGISTER.
 */
using Network;
using System;
using UnityEngine;
using Network.Packets;

public class MenuRegister : MultiviewNode
{
	/// <summary>
	/// Chooses how connection events are handled. REGISTER covers the time before the profile
	/// exists, and LOGIN covers the time after CreateProfile has succeeded and the Login request is
	/// pending.
	/// </summary>
	private enum State
	{
		REGISTER,
		LOGIN
	}

	private MenuRegister.State m_State;
	private UINode m_MoveGroup;
	private UINode m_ErrorGroup;
	private UIButton m_RegisterButton;
	private UIText m_ErrorText;
	private UITextField m_LoginField;
	private UIPassField m_PassField;
	private UIPassField m_ConfirmField;
	private string m_Login = string.Empty;
	private string m_Password = string.Empty;
	private string m_Confirm = string.Empty;
	/// <summary>
	/// Starts true and is changed only by the privacy-policy callback; its value is sent with the
	/// Login request.
	/// </summary>
	private bool m_RecieveEmails = true;

	public override UIEventType SupportEvents
	{
		get
		{
			// Adds Input so that key events, including Escape, reach OnProcessEvent.
			return base.SupportEvents | UIEventType.Input;
		}
	}

	/// <summary>
	/// The band from y 145 to y 505 holding the fields and buttons, which OnKeyboardRectChanged
	/// keeps above the on-screen keyboard.
	/// </summary>
	private Rect EssentialRect
	{
		get
		{
			return new Rect(0f, 145f, this.RectInLCS.width, 360f);
		}
	}

	/// <summary>
	/// Logs out, marks the account disconnected and drops any live connection before attaching, so
	/// the register flow always opens its own connection.
	/// </summary>
	public static void Instantiate()
	{
		Account.instance.DoLogout(false, null);
		Account.instance.Status = AccountStatus.Disconnect;
		if (GameClient.instance.IsConnected)
		{
			GameClient.instance.Disconnect(false, false);
		}
		MenuUtils.DetachAllAndAttachNew<MenuRegister>(MultiviewSlot.TOP_LEFT);
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		this.Create(UICamera.viewPort);
		// Each handler must be removed again in DoDestroy, or a destroyed menu would keep reacting
		// to connection events.
		EventSink.ConnectionSuccess += new ConnectionSuccessEventHandler(this.EventSink_ConnectionSuccess);
		EventSink.ConnectionFailed += new ConnectionFailedEventHandler(this.EventSink_ConnectionFailed);
		EventSink.DisconnectedFromServer += new DisconnectedFromServerEventHandler(this.EventSink_DisconnectedFromServer);
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		EventSink.ConnectionSuccess -= new ConnectionSuccessEventHandler(this.EventSink_ConnectionSuccess);
		EventSink.ConnectionFailed -= new ConnectionFailedEventHandler(this.EventSink_ConnectionFailed);
		EventSink.DisconnectedFromServer -= new DisconnectedFromServerEventHandler(this.EventSink_DisconnectedFromServer);
		this.m_MoveGroup = null;
		this.m_ErrorGroup = null;
		this.m_RegisterButton = null;
		this.m_ErrorText = null;
		Resources.UnloadUnusedAssets();
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		base.OnProcessEvent(_Event);
		// Escape offers to quit the app and consumes the event so it goes no further.
		if (_Event.Type == UIEventType.Input && _Event.KeyCode == KeyCode.Escape)
		{
			MenuUtils.TryExitFromApp();
			base.UseEvent(_Event);
		}
	}

	public override void OnAttachView(MultiviewSlot _Slot, UINode _Group)
	{
		base.OnAttachView(_Slot, _Group);
		this.Create(UICamera.viewPort);
		UIUtils.CreateBackground(this, UIUtils.EBackroundType.Main);
		this.m_MoveGroup = UINode.Create(this, "move_group", this.RectInLCS, false);
		Rect rect = new Rect(0f, 12f, this.RectInLCS.width, 80f);
		UIText.Create(this.m_MoveGroup, "title", rect, Language.Get("LOGIN_REGISTER_TITLE", false, null), UIRender.GetStyle("menu_login_title"), false, null);
		// The three fields stack at y 155, 210 and 259 over a single 156-high background image.
		float fieldsTop = 155f;
		UIImage.Create(this.m_MoveGroup, "fields_image", new Rect(this.RectInLCS.width * 0.5f - 242f, fieldsTop, 481f, 156f), UIRender.GetStyle("textfield_three_lines"), false);
		this.m_LoginField = UITextField.Create(this.m_MoveGroup, "login", new Rect(this.RectInLCS.width * 0.5f - 242f, fieldsTop, 480f, 53f), this.m_Login, Language.Get("LOGIN_EMAIL", false, null), UIRender.GetStyle("textfield_email"), 255, true, UIKeyboardType.Email, true, false);
		// Each field copies its text into the matching string and re-evaluates whether the
		// register button is enabled.
		this.m_LoginField.TextChanged += delegate(string _Text)
		{
			this.m_Login = _Text;
			this.UpdateRegisterCondition();
		};
		this.m_PassField = UIPassField.Create(this.m_MoveGroup, "password", new Rect(this.RectInLCS.width * 0.5f - 242f, fieldsTop + 55f, 480f, 49f), this.m_Password, Language.Get("LOGIN_PASSWORD", false, null), UIRender.GetStyle("textfield_password"), 255, true, UIKeyboardType.Password);
		this.m_PassField.TextChanged += delegate(string _Text)
		{
			this.m_Password = _Text;
			this.UpdateRegisterCondition();
		};
		this.m_ConfirmField = UIPassField.Create(this.m_MoveGroup, "confirm", new Rect(this.RectInLCS.width * 0.5f - 242f, fieldsTop + 104f, 480f, 50f), this.m_Confirm, Language.Get("LOGIN_CONFIRM_PASSWORD", false, null), UIRender.GetStyle("textfield_password"), 255, true, UIKeyboardType.Password);
		this.m_ConfirmField.TextChanged += delegate(string _Text)
		{
			this.m_Confirm = _Text;
			this.UpdateRegisterCondition();
		};
		// A switch request cycles focus from login to password to confirm and back to login.
		this.m_LoginField.ControlSwitchRequested += new Action(this.m_PassField.StartEditing);
		this.m_PassField.ControlSwitchRequested += new Action(this.m_ConfirmField.StartEditing);
		this.m_ConfirmField.ControlSwitchRequested += new Action(this.m_LoginField.StartEditing);
		this.m_LoginField.EditingEndedChangesConfirmed += delegate(string a)
		{
			this.m_PassField.StartEditing();
		};
		this.m_PassField.EditingEndedChangesConfirmed += delegate(string a)
		{
			this.m_ConfirmField.StartEditing();
		};
		// Confirming the last field submits only when the button's enabling condition holds, just
		// as a tap would.
		this.m_ConfirmField.EditingEndedChangesConfirmed += delegate(string a)
		{
			if (this.m_RegisterButton.Condition)
			{
				this.m_RegisterButton.Action();
			}
		};
		this.m_LoginField.BecomeFocusController(this.m_MoveGroup.UniqueID);
		this.m_PassField.BecomeFocusController(this.m_MoveGroup.UniqueID);
		this.m_ConfirmField.BecomeFocusController(this.m_MoveGroup.UniqueID);
		this.m_LoginField.KeyboardRectChanged += new Action<Rect>(this.OnKeyboardRectChanged);
		this.m_PassField.KeyboardRectChanged += new Action<Rect>(this.OnKeyboardRectChanged);
		this.m_ConfirmField.KeyboardRectChanged += new Action<Rect>(this.OnKeyboardRectChanged);
		UIUtils.CreatePrivacyPolicy(this.m_MoveGroup, new Rect(0f, 345f, this.RectInLCS.width, 0f), delegate(bool _RecieveEmails)
		{
			this.m_RecieveEmails = _RecieveEmails;
		});
		UIButton.Create(this.m_MoveGroup, "button_back", new Rect(this.RectInLCS.width * 0.5f - 238f, 441f, 228f, 51f), true, false, false, Language.Get("GENERAL_BACK", false, null), UIContentButton.ButtonType.Neutral.ToStyle(), delegate
		{
			MenuLogin.Instantiate(false, false, null);
		}, UIButtonHoverModificator.AppearingEffect, null).BecomeFocusController(this.m_MoveGroup.UniqueID);
		this.m_RegisterButton = UIButton.Create(this.m_MoveGroup, "button_register", new Rect(this.RectInLCS.width * 0.5f + 10f, 441f, 228f, 51f), true, false, false, Language.Get("LOGIN_CREATE_ACCOUNT_BUTTON", false, null), UIContentButton.ButtonType.Positive.ToStyle(), delegate
		{
			// The button's condition checks only that fields are filled and the email is valid;
			// whether the passwords match is checked here, at press time.
			if (this.m_Password != this.m_Confirm)
			{
				this.UpdateErrorMessage(Language.Get("ERROR_PASSWORDS_MUST_BE_SAME", false, null));
			}
			else
			{
				UIProcessing.Instantiate(Language.Get("GENERAL_CONNECT_TO_SERVER", false, null));
				// The flow continues in EventSink_ConnectionSuccess once the connection is up.
				GameClient.instance.Connect(true);
			}
		}, UIButtonHoverModificator.AppearingEffect, null);
		this.m_RegisterButton.BecomeFocusController(this.m_MoveGroup.UniqueID);
		// fieldsTop + 22 places the error box level with the fields, to the left of them (centre minus
		// 473, 227 wide).
		this.m_ErrorGroup = UINode.Create(this.m_MoveGroup, "error_group", new Rect(this.RectInLCS.width * 0.5f - 473f, fieldsTop + 22f, 227f, 142f), false);
		UIStyle style = UIRender.GetStyle("error_icon");
		UIImage.Create(this.m_ErrorGroup, "error_icon", new Rect(0f, 0f, fieldsTop + 12f, style.SpriteSize.height), style, false);
		this.m_ErrorText = UIText.Create(this.m_ErrorGroup, "error_label", new Rect(0f, style.SpriteSize.height, fieldsTop + 12f, 142f - style.SpriteSize.height), string.Empty, UIRender.GetStyle("error_label"), false, null);
		// Starts with the button dimmed until every field is valid, and with the error box hidden.
		this.UpdateRegisterCondition();
		this.UpdateErrorMessage(string.Empty);
	}

	public override void OnDetachView()
	{
		base.OnDetachView();
		// The menu destroys itself on detach, so each visit builds a new one.
		base.Remove(0f);
	}

	private void EventSink_ConnectionSuccess()
	{
		if (this.m_State == MenuRegister.State.REGISTER)
		{
			// On success the login is stored on the account, the state switches to LOGIN before
			// the Login request is sent, and a failed Login reverts through
			// ConnectOrRegisterFailed and also shows the error dialog.
			GameClient.instance.Send(new CreateProfile(this.m_Login, this.m_Password, PlayerNick.Default, delegate
			{
				Account.instance.Login = this.m_Login;
				Account.instance.SetAuthData(string.Empty, AccountType.Roulette);
				this.m_State = MenuRegister.State.LOGIN;
				GameClient.instance.Send(new Login(this.m_Login, this.m_Password, this.m_RecieveEmails, new Action<Login.ResponseArgs>(this.LoginSuccess), delegate(Login.ErrorArgs _Error)
				{
					this.ConnectOrRegisterFailed(_Error.Error.Text);
					MenuUtils.ShowLoginErrorDialog(_Error, false);
				}, new Action(this.ConnectOrRegisterCancelled)));
			}, new Action<string>(this.ConnectOrRegisterFailed), new Action(UIProcessing.DestroyInstance)));
		}
		else if (this.m_State == MenuRegister.State.LOGIN)
		{
			// A reconnection during LOGIN resends the pending requests instead of creating the
			// profile a second time.
			GameClient.instance.ResendRequests();
		}
	}

	private void EventSink_DisconnectedFromServer(DisconnectFromServerEventArgs _Args)
	{
		this.OnErrorConnectToServer();
	}

	private void EventSink_ConnectionFailed(ConnectionFailedEventArgs _Args)
	{
		this.OnErrorConnectToServer();
	}

	private void OnErrorConnectToServer()
	{
		// Before the profile exists, a lost connection ends the attempt with an error; after it
		// exists, Connect is scheduled to run again in two seconds.
		if (this.m_State == MenuRegister.State.REGISTER)
		{
			this.ConnectOrRegisterFailed(Language.Get("ERROR_CANT_CONNECT_TO_SERVER", false, null));
		}
		else if (this.m_State == MenuRegister.State.LOGIN)
		{
			GameClient.instance.Invoke("Connect", 2f);
		}
	}

	private void UpdateRegisterCondition()
	{
		bool canRegister = !string.IsNullOrEmpty(this.m_Login) && !string.IsNullOrEmpty(this.m_Password) && !string.IsNullOrEmpty(this.m_Confirm) && Utility.IsEmailAddressValid(this.m_Login);
		// m_RegisterButton is set to null in DoDestroy, so a late text event must not touch it.
		if (!this.m_RegisterButton.IsNULL())
		{
			this.m_RegisterButton.Condition = canRegister;
			// A disabled button is shown at 70% alpha.
			this.m_RegisterButton.Color = ((!canRegister) ? new Color(1f, 1f, 1f, 0.7f) : Color.white);
		}
	}

	private void UpdateErrorMessage(string _Error)
	{
		if (!string.IsNullOrEmpty(_Error))
		{
			this.m_ErrorGroup.gameObject.SetActive(true);
			this.m_ErrorText.Text = _Error;
		}
		else
		{
			this.m_ErrorGroup.gameObject.SetActive(false);
		}
	}

	private void LoginSuccess(Login.ResponseArgs _Response)
	{
		// A response value of 3 makes the client switch to the server ID in the response; any
		// other value closes the progress overlay, logs in and opens profile setup.
		if (_Response.Value == 3)
		{
			GameClient.instance.ChangeServer(_Response.ServerID, false, true);
		}
		else
		{
			UIProcessing.DestroyInstance();
			Account.instance.DoLogin(_Response);
			MenuSetupProfile.Instantiate();
		}
	}

	private void ConnectOrRegisterFailed(string _Error)
	{
		// Tears down the connection and resets the state first, then shows the message; the error
		// box stays visible until another message replaces it.
		this.ConnectOrRegisterCancelled();
		this.UpdateErrorMessage(_Error);
	}

	private void ConnectOrRegisterCancelled()
	{
		Print.Log("[MenuRegister] Connect or register cancelled");
		// Resetting to REGISTER means the next button press starts again with CreateProfile.
		this.m_State = MenuRegister.State.REGISTER;
		UIProcessing.DestroyInstance();
		GameClient.instance.Disconnect(false, false);
		GameClient.instance.ClearRequests(true);
		GameClient.instance.ClearEvents();
	}

	private void OnKeyboardRectChanged(Rect _Rect)
	{
		if (!this.m_MoveGroup.IsNULL())
		{
			// Offset y = clamp(keyboard y − 505, −145, 0). With the keyboard at y 400 the group
			// moves up 105; at y 300 it stops at −145; at y 505 or lower on screen it stays at 0.
			this.m_MoveGroup.Offset = new Vector2(this.m_MoveGroup.Offset.x, Mathf.Clamp(_Rect.y - this.EssentialRect.yMax, -this.EssentialRect.y, 0f));
		}
	}
}
