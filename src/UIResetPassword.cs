using System;
using UnityEngine;

/// <summary>
/// The forgotten-password form: the account's e-mail and a button that writes to support for a
/// new password (a mail with the e-mail in it, addressed to the support address of the remote
/// configuration), then closes. The button works only for an address of the form name@host.
/// </summary>
public class UIResetPassword : UINode
{
	#region Constants
	private const float PADDING = 20f;
	private const float FIELD_HEIGHT = 53f;
	private const float BUTTON_HEIGHT = 62f;
	#endregion

	#region Fields
	private Action m_Close;
	private UITextField m_TextField;
	private UIButton m_SendButton;
	private string m_Email = string.Empty;
	#endregion

	#region Properties
	public static string ID { get { return "UIResetPassword"; } }

	/// <summary>
	/// The e-mail field's rect in this node's space; the dialog keeps it above the keyboard.
	/// </summary>
	public Rect TextFieldRect
	{
		get { return m_TextField.IsNotNULL() ? m_TextField.Rect : new Rect(); }
	}

	public string Email
	{
		get { return m_Email; }
		set
		{
			m_Email = (value ?? string.Empty).Trim();
			if (m_SendButton.IsNotNULL())
				m_SendButton.State = IsValidEmail(m_Email) ? UIStyleStateType.Normal : UIStyleStateType.Disabled;
		}
	}
	#endregion

	#region Static methods
	public static UIResetPassword Create(UINode _Group, string _ID, Rect _Rect, Action _Close, Action<Rect> _KeyboardRectChanged)
	{
		var view = CreateObject<UIResetPassword>(_Group, _ID);
		view.Create(_Rect, _Close, _KeyboardRectChanged);
		return view;
	}

	/// <summary>
	/// One '@' with text before it and a host with a dot after it.
	/// </summary>
	public static bool IsValidEmail(string _Email)
	{
		if (string.IsNullOrEmpty(_Email))
			return false;
		int at = _Email.IndexOf('@');
		if (at <= 0 || at != _Email.LastIndexOf('@'))
			return false;
		string host = _Email.Substring(at + 1);
		int dot = host.LastIndexOf('.');
		return dot > 0 && dot < host.Length - 1 && _Email.IndexOf(' ') < 0;
	}

	/// <summary>
	/// The mail link asking support for a new password of an account.
	/// </summary>
	public static string GetRequestUrl(string _SupportEmail, string _Email)
	{
		return string.Format("mailto:{0}?subject={1}&body={2}", _SupportEmail, Uri.EscapeDataString(Language.Get("LOGIN_FORGOT_PASSWORD")), Uri.EscapeDataString(_Email));
	}
	#endregion

	#region Public methods
	/// <summary>
	/// Writes to support for the typed address and closes; nothing happens for an invalid one.
	/// </summary>
	public void Send()
	{
		if (!IsValidEmail(m_Email))
			return;

		StatisticManager.LogUIButtonClick("reset_password_send");
		Application.OpenURL(GetRequestUrl(RemoteConfig.SupportEmail, m_Email));
		if (m_Close != null)
			m_Close();
	}
	#endregion

	#region Private methods
	private void Create(Rect _Rect, Action _Close, Action<Rect> _KeyboardRectChanged)
	{
		base.Create(_Rect);

		m_Close = _Close;
		Rect area = RectInLCS;

		UIText.Create(this, "title", new Rect(PADDING, PADDING, area.width - 2f * PADDING, 40f), Language.Get("LOGIN_FORGOT_PASSWORD").ToUpperInvariant(), UIRender.GetStyle("dialog_title"));

		m_TextField = UITextField.Create(this, "email", new Rect(PADDING, 2f * PADDING + 40f, area.width - 2f * PADDING, FIELD_HEIGHT), string.Empty, Language.Get("LOGIN_EMAIL"),
			UIRender.GetStyle("textfield_email"), 255, true, UIKeyboardType.Email, true, false);
		m_TextField.TextChanged += _Text => Email = _Text;
		if (_KeyboardRectChanged != null)
			m_TextField.KeyboardRectChanged += _KeyboardRectChanged;

		m_SendButton = UIButton.Create(this, "send", new Rect(0.5f * (area.width - 280f), area.height - PADDING - BUTTON_HEIGHT, 280f, BUTTON_HEIGHT),
			Language.Get("GENERAL_OK").ToUpperInvariant(), UIContentButton.ButtonType.Positive.ToStyle(), Send);
		Email = string.Empty;
	}
	#endregion
}
