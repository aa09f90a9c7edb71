using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A one-line text input. A touch on it starts editing; typed characters (Input events, or the
/// platform keyboard on mobile) change the text up to its maximum length. Return confirms, Escape
/// reverts to the text editing started with, Tab asks to move to the next field. With focus
/// checking on, editing ends (confirmed) when a touch goes to a control outside its focus group.
/// </summary>
[UIPool.PoolType]
public class UITextField : UINode
{
	#region Members

	private static UITextField s_Editing;

	private UIText m_Label;
	private string m_Text = string.Empty;
	private string m_Placeholder = string.Empty;
	private UIStyle m_Style;
	private int m_MaxLength;
	private UIKeyboardType m_KeyboardType;
	private bool m_Editing;
	private Rect m_MaxArea;

	public event Action<string> TextChanged;
	public event Action EditingStarted;
	public event Action<string> EditingEndedChangesConfirmed;
	public event Action<string> EditingEndedChangesReverted;
	public event Action ControlSwitchRequested;
	public event Action<Rect> KeyboardRectChanged;

	#endregion

	#region Create

	public static UITextField Create(UINode _Group, string _ID, Rect _Rect, string _Text, string _Placeholder, UIStyle _Style, int _MaxLength, bool _CheckFocus = true, UIKeyboardType _KeyboardType = UIKeyboardType.Text, bool _ClearButton = false, bool _Secure = false)
	{
		UITextField field = UITools.CreateObject<UITextField>(_Group, _ID);
		field.Create(_Rect, _Text, _Placeholder, _Style, _MaxLength, _CheckFocus, _KeyboardType, _ClearButton);
		return field;
	}

	protected void Create(Rect _Rect, string _Text, string _Placeholder, UIStyle _Style, int _MaxLength, bool _CheckFocus, UIKeyboardType _KeyboardType, bool _ClearButton)
	{
		Create(_Rect);

		m_Style = _Style ?? UIStyle.none;
		m_MaxLength = _MaxLength > 0 ? _MaxLength : int.MaxValue;
		m_Text = Cut(_Text ?? string.Empty);
		m_Placeholder = _Placeholder ?? string.Empty;
		m_KeyboardType = _KeyboardType;
		m_MaxArea = RectInLCS;
		DontCheckFocus = !_CheckFocus;
		ClearButton = _ClearButton;

		m_Label = UIText.Create(this, "text", RectInLCS, string.Empty, m_Style);
		UpdateLabel();
	}

	#endregion

	#region Properties

	/// <summary>
	/// True while any text field is being edited.
	/// </summary>
	public static bool IsAnyTextfieldFocused
	{
		get { return s_Editing.IsNotNULL(); }
	}

	public string Text
	{
		get { return m_Text; }
		set
		{
			value = Cut(value ?? string.Empty);
			if (value == m_Text)
			{
				return;
			}

			m_Text = value;
			UpdateLabel();

			if (m_Editing && IsMobileKeyboard && UIKeyboard.instance.CheckOwnership(this))
			{
				UIKeyboard.instance.SetText(m_Text);
			}
		}
	}

	public string Placeholder
	{
		get { return m_Placeholder; }
	}

	public UIStyle TextStyle
	{
		get { return m_Style; }
	}

	public Color TextColor
	{
		get { return m_Label.IsNotNULL() ? m_Label.Color : Color.white; }
		set
		{
			if (m_Label.IsNotNULL())
			{
				m_Label.Color = value;
			}
		}
	}

	public bool IsEditing
	{
		get { return m_Editing; }
	}

	public int MaxLength
	{
		get { return m_MaxLength; }
	}

	public UIKeyboardType KeyboardType
	{
		get { return m_KeyboardType; }
	}

	/// <summary>
	/// The area the field may take; a multi-line field grows within it.
	/// </summary>
	public Rect MaxArea
	{
		get { return m_MaxArea; }
		set
		{
			m_MaxArea = value;
			UpdateLabel();
		}
	}

	/// <summary>
	/// With this set, touches elsewhere do not end editing.
	/// </summary>
	public bool DontCheckFocus { get; set; }

	/// <summary>
	/// Whether the platform keyboard shows a clear button.
	/// </summary>
	public bool ClearButton { get; private set; }

	public override UIEventType SupportEvents
	{
		get { return base.SupportEvents | UIEventType.TouchDown | (m_Editing ? UIEventType.Input : UIEventType.Used); }
	}

	/// <summary>
	/// The text as shown: a password field shows dots.
	/// </summary>
	protected virtual string DisplayText
	{
		get { return m_Text; }
	}

	protected UIText Label
	{
		get { return m_Label; }
	}

	private static bool IsMobileKeyboard
	{
		get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; }
	}

	#endregion

	#region Editing

	public void StartEditing()
	{
		if (m_Editing || this.IsNULL())
		{
			return;
		}

		if (s_Editing.IsNotNULL() && s_Editing.IsNotEqual(this))
		{
			s_Editing.StopEditing(true);
		}

		s_Editing = this;
		m_Editing = true;
		SetHotControlAndFocusControl();
		InvalidateSupportEvents();
		UpdateLabel();

		if (IsMobileKeyboard)
		{
			UIKeyboard.instance.Show(this, m_KeyboardType, m_Text, m_Placeholder, m_MaxLength);
		}

		if (EditingStarted != null)
		{
			EditingStarted();
		}
	}

	/// <summary>
	/// Ends editing and keeps the text; _Confirm tells the listeners whether the edit was confirmed
	/// (Return) or only left (send button, Escape, the keyboard hidden).
	/// </summary>
	public void StopEditing(bool _Confirm)
	{
		if (!m_Editing)
		{
			return;
		}

		m_Editing = false;
		if (s_Editing.IsEqual(this))
		{
			s_Editing = null;
		}
		InvalidateSupportEvents();

		if (IsMobileKeyboard && UIKeyboard.instance.CheckOwnership(this))
		{
			UIKeyboard.instance.Hide();
		}

		UpdateLabel();

		if (_Confirm)
		{
			if (EditingEndedChangesConfirmed != null)
			{
				EditingEndedChangesConfirmed(m_Text);
			}
		}
		else if (EditingEndedChangesReverted != null)
		{
			EditingEndedChangesReverted(m_Text);
		}
	}

	/// <summary>
	/// The platform keyboard's text; returns the text the field took (cut to its length).
	/// </summary>
	public string OnTextChanged(string _Text)
	{
		string text = Cut(_Text ?? string.Empty);
		if (text != m_Text)
		{
			m_Text = text;
			UpdateLabel();
			FireTextChanged();
		}
		return m_Text;
	}

	public void OnSpecialKeyEntered(UIKeyboard.SpecialKey _Key)
	{
		switch (_Key)
		{
			case UIKeyboard.SpecialKey.Enter:
				OnEnter();
				break;
			case UIKeyboard.SpecialKey.Escape:
				StopEditing(false);
				break;
			case UIKeyboard.SpecialKey.Tab:
				RequestControlSwitch();
				break;
		}
	}

	public void OnKeyboardRectChanged(Rect _Rect)
	{
		if (KeyboardRectChanged != null)
		{
			KeyboardRectChanged(_Rect);
		}
	}

	/// <summary>
	/// Return: a one-line field confirms.
	/// </summary>
	protected virtual void OnEnter()
	{
		StopEditing(true);
	}

	protected void InsertText(string _Text)
	{
		OnTextChanged(m_Text + _Text);
	}

	private void RequestControlSwitch()
	{
		if (ControlSwitchRequested != null)
		{
			StopEditing(true);
			ControlSwitchRequested();
		}
	}

	private void FireTextChanged()
	{
		if (TextChanged != null)
		{
			TextChanged(m_Text);
		}
	}

	private string Cut(string _Text)
	{
		return _Text.Length > m_MaxLength ? _Text.Substring(0, m_MaxLength) : _Text;
	}

	#endregion

	#region View

	/// <summary>
	/// Shows the text, or the placeholder at half alpha while the text is empty and not edited.
	/// </summary>
	protected virtual void UpdateLabel()
	{
		if (m_Label.IsNULL())
		{
			return;
		}

		bool placeholder = string.IsNullOrEmpty(m_Text) && !m_Editing;
		m_Label.Text = placeholder ? m_Placeholder : DisplayText;
		m_Label.Alpha = placeholder ? 0.5f : 1f;
	}

	protected override void UpdateSizes(Rect _Prev, Rect _New)
	{
		base.UpdateSizes(_Prev, _New);

		if (m_Label.IsNotNULL())
		{
			m_Label.Rect = RectInLCS;
		}
	}

	#endregion

	#region Events

	public override void OnProcessEvent(UIEvent _Event)
	{
		switch (_Event.ClearType)
		{
			case UIEventType.TouchDown:
				if (RectInLCS.Contains(_Event.GetLocalPosition(transform)))
				{
					if (!_Event.IsCheck)
					{
						StartEditing();
					}
					SetHotControlAndFocusControl();
					UseEvent(_Event);
					return;
				}
				break;

			case UIEventType.Input:
				if (m_Editing)
				{
					ProcessKey(_Event);
					UseEvent(_Event);
					return;
				}
				break;
		}

		base.OnProcessEvent(_Event);
	}

	private void ProcessKey(UIEvent _Event)
	{
		if (_Event.KeyCode == KeyCode.Return || _Event.Char == '\n' || _Event.Char == '\r')
		{
			OnEnter();
		}
		else if (_Event.KeyCode == KeyCode.Escape)
		{
			StopEditing(false);
		}
		else if (_Event.KeyCode == KeyCode.Tab || _Event.Char == '\t')
		{
			RequestControlSwitch();
		}
		else if (_Event.KeyCode == KeyCode.Backspace || _Event.Char == '\b')
		{
			if (m_Text.Length > 0)
			{
				OnTextChanged(m_Text.Substring(0, m_Text.Length - 1));
			}
		}
		else if (_Event.Char != '\0' && !char.IsControl(_Event.Char))
		{
			InsertText(_Event.Char.ToString());
		}
	}

	/// <summary>
	/// A touch that went to a control of another focus group ends editing.
	/// </summary>
	protected virtual void LateUpdate()
	{
		if (m_Editing && !DontCheckFocus && !IsMobileKeyboard && UIRender.FocusControl != 0 && UIRender.FocusControl != ControlFocusID)
		{
			StopEditing(true);
		}
	}

	protected override void DoDisable()
	{
		base.DoDisable();
		StopEditing(true);
	}

	protected override void DoDestroy()
	{
		if (s_Editing.IsEqual(this))
		{
			s_Editing = null;
		}
		base.DoDestroy();
	}

	#endregion
}
