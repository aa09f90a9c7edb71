/*
 * Control-bar button made of two overlapping child buttons, an active one and an inactive one.
 * Only one of them is shown at a time, chosen by an active-state callback, and a separate
 * visibility callback can hide both. Update polls both callbacks every frame and calls CheckState
 * when either result changes. CheckState also refreshes the label when a text-parameter callback
 * returns a new value. Clicks and toggles reach the caller only while the active callback returns
 * true.
 */
using System;
using UnityEngine;

public class UIControlBarButton2 : UINode
{
	public delegate bool IsButtonActiveHandler();
	public delegate string TextParameterValueHandler();
	
	private UIStyle		m_InactiveStyle			= null;
	private UIStyle		m_ActiveStyle			= null;
	
	private UIButton	m_ActiveButton			= null;
	private UIButton	m_InactiveButton		= null;
	
	private	string		m_Text					= null;
	private	string		m_PrevTextParameter		= null;

	private IsButtonActiveHandler			m_ActiveResolver	= null;
	private IsButtonActiveHandler			m_VisibleResolver	= null;	
	private Action							m_OnClick 			= null;
	private Action<bool>					m_OnToggle 			= null;
	private TextParameterValueHandler		m_TextParameterValueResolver = null;
	
	private bool		m_Pressed = false;
	
	/// <summary>
	/// Last results seen from the two callbacks. Both start true, so a callback that first returns
	/// false triggers a CheckState on the first Update.
	/// </summary>
	private bool		m_PrevActiveState = true;
	private bool		m_PrevVisibleResolver = true;
	public UIControlBarButton2() : base () { }
	
	////////////////////////////////////////////////////////////
	//static functions
	//
	////////////////////////////////////////////////////////////
	public static UIControlBarButton2 Create(UINode _Group, string _ID, Rect _Rect, string _Text, UIStyle _Icon, UIStyle _Active, UIStyle _Inactive, IsButtonActiveHandler _ActiveResolver, IsButtonActiveHandler _VisibilityResolver, Action _OnClick, UIButtonHoverModificator _HoverModificator = null, TextParameterValueHandler _TextParameterValueResolver = null)
	{
		UIControlBarButton2 ret = UITools.CreateObject<UIControlBarButton2>(_Group, _ID);
		ret.Create(_Rect, _Text, _Icon, _Active, _Inactive, _ActiveResolver, _VisibilityResolver, _OnClick, null, _HoverModificator, _TextParameterValueResolver);
		return ret;
	}
	
	public static UIControlBarButton2 Create(UINode _Group, string _ID, Rect _Rect, string _Text, UIStyle _Icon, UIStyle _Active, UIStyle _Inactive, IsButtonActiveHandler _ActiveResolver, IsButtonActiveHandler _VisibilityResolver, Action<bool> _OnToggle, UIButtonHoverModificator _HoverModificator = null, TextParameterValueHandler _TextParameterValueResolver = null)
	{
		UIControlBarButton2 ret = UITools.CreateObject<UIControlBarButton2>(_Group, _ID);
		ret.Create(_Rect, _Text, _Icon, _Active, _Inactive, _ActiveResolver, _VisibilityResolver, null, _OnToggle, _HoverModificator, _TextParameterValueResolver);
		return ret;
	}
	
	public bool Toggled
	{
		get
		{
			// Returns false when the active child is missing or is a plain UIButton rather than a
			// UIToggle.
			return m_ActiveButton.IsNotNULL() && m_ActiveButton is UIToggle ? (m_ActiveButton as UIToggle).Toggled : false;
		}
		set
		{
			if (m_ActiveButton.IsNotNULL())
				(m_ActiveButton as UIToggle).Toggled = value;
		}
	}
	
	////////////////////////////////////////////////////////////
	public void CheckStateForce()
	{
		CheckState();
	}
	
	private void Update ()
	{
		// Flipping the cached bool here equals storing the new result. CheckState then overwrites
		// m_PrevActiveState with a fresh call anyway.
		if (m_ActiveResolver != null && m_PrevActiveState != m_ActiveResolver())
		{
			m_PrevActiveState = !m_PrevActiveState;
			CheckState();
		}
		
		if (m_VisibleResolver != null && m_PrevVisibleResolver != m_VisibleResolver())
		{
			m_PrevVisibleResolver = !m_PrevVisibleResolver;
			CheckState();
		}
	}
	
	private void Create(Rect _Rect, string _Text, UIStyle _Icon, UIStyle _Active, UIStyle _Inactive, IsButtonActiveHandler _ActiveResolver, IsButtonActiveHandler _VisibilityResolver, Action _OnClick, Action<bool> _OnToggle, UIButtonHoverModificator _HoverModificator, TextParameterValueHandler _TextParameterValueResolver)
	{
		base.Create(_Rect);
		
		m_Text				= _Text;
		m_VisibleResolver	= _VisibilityResolver;
		m_ActiveResolver	= _ActiveResolver;
		m_InactiveStyle 	= _Inactive;
		m_ActiveStyle 		= _Active;
		m_OnClick			= _OnClick;
		m_OnToggle			= _OnToggle;
		m_TextParameterValueResolver = _TextParameterValueResolver;
		
		// An icon layer is drawn under the buttons: the active style's background, then the icon.
		// The two button styles are rebuilt with no normal-state image name, so the buttons draw
		// without that image over the icon.
		if (_Icon != null && _Icon != UIStyle.none)
		{
			UIImage.Create(this, "bg", RectInLCS, m_ActiveStyle, false);
			UIImage.Create(this, "bg", RectInLCS, _Icon, false);
			
			m_ActiveStyle 	= new UIStyle(m_ActiveStyle);
			m_InactiveStyle 	= new UIStyle(m_InactiveStyle);
			
			m_ActiveStyle.StateNormal.ImageName 	= null;
			m_InactiveStyle.StateNormal.ImageName	= null;

			m_ActiveButton 	= UIButton.Create(this, "active", RectInLCS, null, m_ActiveStyle, ClickHandler, _HoverModificator);
			m_InactiveButton	= UIButton.Create(this, "inactive", RectInLCS, null, m_InactiveStyle, null, null);
		}
		else if (_OnClick != null)
		{
			// The inactive twin gets no handler, so it shows state but reacts to nothing.
			m_ActiveButton 	= UIButton.Create(this, "active", RectInLCS, m_Text, m_ActiveStyle, ClickHandler, _HoverModificator);
			m_InactiveButton	= UIButton.Create(this, "inactive", RectInLCS, m_Text, m_InactiveStyle, null, null);
		}
		else if (_OnToggle != null)
		{
			m_ActiveButton 	= UIToggle.Create(this, "active", RectInLCS, false, m_Text, m_ActiveStyle, ToggleHandler, _HoverModificator);
			m_InactiveButton	= UIToggle.Create(this, "inactive", RectInLCS, false, m_Text, m_InactiveStyle, null, null);
		}
		
		CheckState();
		
		if (m_TextParameterValueResolver != null)
			UpdateTextParameter(m_TextParameterValueResolver());
		
		m_InactiveButton.Condition = false;	
	}
	
	private void ClickHandler()
	{
		// The callback fires only if an active callback exists and returns true. With no active
		// callback, clicks never reach m_OnClick. CheckState runs either way.
		if (m_OnClick != null && m_ActiveResolver != null && m_ActiveResolver())
			m_OnClick();
		
		CheckState();
	}
	
	private void ToggleHandler(bool _Toggle)
	{
		if (m_OnToggle != null && m_ActiveResolver != null && m_ActiveResolver())
			m_OnToggle(_Toggle);
		
		(m_InactiveButton as UIToggle).Toggled = (m_ActiveButton as UIToggle).Toggled;
		CheckState();
	}
	
	private void CheckState()
	{
		bool isVisible = true;
		
		if (m_VisibleResolver != null)
			isVisible = m_VisibleResolver();
		
		// First shows or hides both children by visibility. When visible, it then hides the one
		// that does not match the active state. With no active callback, the inactive child is the
		// one shown.
		if (isVisible)
		{
			m_InactiveButton.gameObject.SetActive(true);
			m_ActiveButton.gameObject.SetActive(true);
		}
		else
		{
			m_InactiveButton.gameObject.SetActive(false);
			m_ActiveButton.gameObject.SetActive(false);
		}

		if (isVisible)
		{
			bool activeState = m_ActiveResolver != null && m_ActiveResolver();
			m_PrevActiveState = activeState;

			if (activeState)
			{
				m_InactiveButton.gameObject.SetActive(false);
				m_ActiveButton.gameObject.SetActive(true);
			}
			else
			{
				m_InactiveButton.gameObject.SetActive(true);
				m_ActiveButton.gameObject.SetActive(false);
			}
		}
		
		// The label is rewritten only when the parameter differs from the last one applied.
		// m_PrevTextParameter starts null, so the first non-null value always applies.
		if (m_TextParameterValueResolver != null && m_PrevTextParameter != m_TextParameterValueResolver())
		{
			m_PrevTextParameter = m_TextParameterValueResolver();
			UpdateTextParameter(m_PrevTextParameter);
		}
	}

	public override UIEventType SupportEvents
	{
		get
		{
			// TouchDown is always requested. TouchUp and TouchMove are added only while a press is
			// in progress.
			UIEventType type = base.SupportEvents | UIEventType.TouchDown;
			
			if (m_Pressed)
				type |= (UIEventType.TouchUp | UIEventType.TouchMove);
			
			return type;
		}
	}

	public override void OnProcessEvent (UIEvent _Event)
	{
		switch(_Event.Type)
		{
		case UIEventType.TouchDown:
			{
				m_Pressed = true;
				// Asks the node to re-read SupportEvents, so the added or dropped TouchUp and
				// TouchMove take effect.
				InvalidateSupportEvents();
				break;
			}
		case UIEventType.TouchUp:
			{
				m_Pressed = false;
				InvalidateSupportEvents();
				break;
			}
		case UIEventType.TouchMove:
			{
				break;
			}
		}
		
		// The base handler runs for every event after the pressed flag is updated.
		base.OnProcessEvent(_Event);
	}

	/// <summary>
	/// Both children get the same text, built by passing m_Text and the value through
	/// Utility.StringFormat.
	/// </summary>
	private void UpdateTextParameter(string _Value)
	{
		if (m_ActiveButton.IsNotNULL())
			m_ActiveButton.Text = Utility.StringFormat(m_Text, _Value);
		
		if (m_InactiveButton.IsNotNULL())
			m_InactiveButton.Text = Utility.StringFormat(m_Text, _Value);
	}
}
