/*
 * Shows one menu button that slides a panel of stacked buttons into view and back out. Create
 * wraps each configured action so that picking an entry also hides the menu, then builds the
 * panel, its frame, one button per entry at 80-unit steps and separators between them. The panel
 * opens from the menu button or Escape and closes on Escape or on a touch released outside it.
 * MoveMenu cancels any running slide before starting a new one. Once shown, the menu button is
 * hidden; once hidden, the panel is deactivated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIMenuSlidedown: UIMenu
{
	#region Constants

	/// <summary>
	/// Height of each entry, so the panel height is this times the entry count, e.g. 3 entries give
	/// 240.
	/// </summary>
	private const float				BUTTON_IN_MENU_HEIGHT = 80.0f;

	#endregion Constants

	#region Fields

	private UIButton				m_MenuButton;
	private UINode					m_MenuHolder;
	private bool					m_MenuOpened;
	private float					m_MenuHolderHeight;

	#endregion Fields

	#region Methods

	public static UIMenuSlidedown Instantiate( UINode _Group, string _ID, Rect _Rect, Rect _MenubuttonRect, List<ButtonConfig> _ButtonConfigs, UIStyle _ButtonStyle )
	{
		UIMenuSlidedown obj = UITools.CreateObject<UIMenuSlidedown>( _Group, _ID );
		obj.Create( _Rect, _MenubuttonRect, _ButtonConfigs, _ButtonStyle );
		return obj;
	}

	public override UIEventType SupportEvents
	{
		get
		{
			// Adds touch-up and input events so outside taps and Escape reach OnProcessEvent.
			return base.SupportEvents | UIEventType.TouchUp | UIEventType.Input;
		}
	}

	private float MenuHolderDelta
	{
		get
		{
			// Starting y for the closed panel, 20 past its height, e.g. -260 for a 240-high panel.
			return -m_MenuHolderHeight - 20;
		}
	}

	private void Create( Rect _Rect, Rect _MenubuttonRect, List<ButtonConfig> _ButtonConfigs, UIStyle _ButtonStyle )
	{
		Create( _Rect, _ButtonConfigs );

		foreach ( ButtonConfig config in m_ButtonConfigs )
		{
			// A new local on each pass, so every wrapper calls its own previous action and the
			// wrappers do not chain onto one another.
			Action oldAction = config.Action;
			config.Action = () =>
			{
				oldAction();
				HideMenu();
			};
		}

		m_MenuButton		= UIButton.Create( this, "menu.image", _MenubuttonRect, Language.Get( "GAME_BUTTON_MENU" ), _ButtonStyle, () => ShowMenu() );

		m_MenuHolderHeight	= BUTTON_IN_MENU_HEIGHT * m_ButtonConfigs.Count;

		Rect menuHolderRect	= new Rect( 0.0f, 0.0f, RectInLCS.width, m_MenuHolderHeight );
		// The panel starts inactive and is moved out of view.
		m_MenuHolder		= UINode.Create( this, "menu.holder", menuHolderRect, false );
		m_MenuHolder.gameObject.SetActive( false );
		m_MenuHolder.transform.localPosition	= new Vector3( m_MenuHolder.transform.localPosition.x, MenuHolderDelta, m_MenuHolder.transform.localPosition.z );

		UIUtils.CreateDialogFrame( m_MenuHolder, "holder.bg", m_MenuHolder.RectInLCS );

		UINode grp = UINode.Create( m_MenuHolder, "grp", m_MenuHolder.RectInLCS );
		grp.OptimizeStrategy = UIOptimizeStrategy.Parallel;

		m_Buttons = new List<UIButton>(m_ButtonConfigs.Count);
		for ( int i = 0; i < m_ButtonConfigs.Count; i++ )
		{
			m_Buttons.Add( UIButton.Create( grp, "button_" + i, new Rect( 4.0f, i * BUTTON_IN_MENU_HEIGHT, RectInLCS.width - 8.0f, BUTTON_IN_MENU_HEIGHT ),Language.Get( m_ButtonConfigs[i].Text ), UIRender.GetStyle( "game_menu_button_active" ), m_ButtonConfigs[i].Action, UIButtonHoverModificator.AppearingEffect ));
			m_Buttons[i].State = UIStyleStateType.Active;
		}

		// Starts at 1 so that a separator sits only on each boundary between entries, centred by
		// the -2 offset of a 4-high line.
		for ( int i = 1; i < m_ButtonConfigs.Count; i++ )
		{
			UIImage.Create( grp, "separator", new Rect( 4.0f, i * BUTTON_IN_MENU_HEIGHT - 2.0f, RectInLCS.width - 8.0f, 4.0f ), UIRender.GetStyle( "game_menu_separator" ) );
		}
	}

	public override void OnProcessEvent( UIEvent _Event )
	{
		// A touch released outside the open panel closes it; touches inside fall through to the
		// entries.
		if ( m_MenuOpened && _Event.Type == UIEventType.TouchUp && m_MenuHolder.IsNotNULL() )
		{
			if ( !m_MenuHolder.RectInWCS.Contains( _Event.Position ) )
			{
				HideMenu();
			}
		}
		else if ( _Event.Type == UIEventType.Input && m_MenuHolder.IsNotNULL() && _Event.KeyCode == KeyCode.Escape )
		{
			// Escape toggles the panel and the event is consumed in either case.
			if ( m_MenuOpened )
			{
				HideMenu();
			}
			else
			{
				ShowMenu();
			}

			UseEvent( _Event );
		}

		// The base handler is still called after either branch.
		base.OnProcessEvent( _Event );
	}

	private IEnumerator CoMoveMenu( bool _ShowMenu )
	{
		// Both parts stay active during the slide, so the button remains visible while the panel
		// moves.
		m_MenuButton.gameObject.SetActive( true );
		m_MenuHolder.gameObject.SetActive( true );

		float source = m_MenuHolder.Offset.y;
		float target = _ShowMenu ? 0.0f : -m_MenuHolder.RectInLCS.height;

		// The duration follows distance at 1500 units per second, e.g. a 240-unit slide takes 0.16
		// s.
		float duration = Mathf.Abs( target - source ) / 1500.0f;
		float time = 0.0f;

		while ( time < duration )
		{
			yield return null;
			time += Time.deltaTime;

			// time / duration can pass 1 on the last frame; the assignment after the loop sets the
			// exact target regardless.
			float position = EaseFunction.EaseOut.Get( source, target, time / duration );
			m_MenuHolder.Offset = m_MenuHolder.Offset.SetY( position );
		}

		m_MenuHolder.Offset = m_MenuHolder.Offset.SetY( target );

		if ( _ShowMenu )
		{
			m_MenuButton.gameObject.SetActive( false );
		}
		else
		{
			m_MenuHolder.gameObject.SetActive( false );
		}
	}

	private void MoveMenu( bool _ShowMenu )
	{
		// Stops every coroutine on this node so that two slides never drive the offset at once.
		StopAllCoroutines();
		StartCoroutine( CoMoveMenu( _ShowMenu ) );
	}

	public void ShowMenu()
	{
		if ( m_MenuButton.IsNotNULL() && m_MenuHolder.IsNotNULL() )
		{
			MoveMenu( true );
			m_MenuOpened = true;
		}

		// Called even when the button or the panel is missing.
		UpdateMenuButtons();
	}

	public void HideMenu()
	{
		if ( m_MenuButton.IsNotNULL() && m_MenuHolder.IsNotNULL() )
		{
			MoveMenu( false );
			m_MenuOpened = false;
		}
	}

	#endregion Methods
}
