/*
 * Lays out menu buttons in a single column and refreshes them every frame. Create fits one shared
 * style to all localized labels and stacks the buttons at steps of height plus margin. Update runs
 * the base button refresh. Then, for each entry with a Toggled callback, it swaps in the toggled
 * text and, when the button's Condition holds, pulses the alpha while the entry is toggled and set
 * to flicker.
 */
using System;
using System.Linq;
using UnityEngine;

public class UIMenuVerticalButtonset : UIMenu
{
	#region Methods

	public static UIMenuVerticalButtonset Instantiate( UINode _Group, Rect _Rect, System.Collections.Generic.List<UIMenu.ButtonConfig> _ButtonConfigs, float _ButtonHeight, float _ButtonMargin )
	{
		UIMenuVerticalButtonset obj = UITools.CreateObject<UIMenuVerticalButtonset>( _Group, "vertical_menu" );
		obj.Create( _Rect, _ButtonConfigs, _ButtonHeight, _ButtonMargin );
		return obj;
	}

	private void Update()
	{
		UpdateMenuButtons();

        if ( m_Buttons != null )
		{
			for ( int i = 0; i < m_ButtonConfigs.Count; i++ )
			{
			    // Skips configs that have no created button, and entries without a Toggled
			    // callback.
			    if ( m_Buttons.Count > i && m_Buttons[i].IsNotNULL() && m_ButtonConfigs[i].Toggled != null )
				{
			        bool toggle = m_ButtonConfigs[i].Toggled();
			        // Falls back to the normal text when the toggled text is empty.
			        m_Buttons[i].Text = toggle && !string.IsNullOrEmpty( m_ButtonConfigs[i].ToggledText ) ? Language.Get( m_ButtonConfigs[i].ToggledText ) : Language.Get( m_ButtonConfigs[i].Text );

			        if ( m_Buttons[i].Condition )
			        {
			            // Alpha swings between 0.5 and 1.0: 0.75 plus or minus 0.25 at 5 radians
			            // per second.
			            m_Buttons[i].Color = new Color( 1.0f, 1.0f, 1.0f, toggle && m_ButtonConfigs[i].FlickerToggle ? 0.75f + 0.25f * Mathf.Sin( 5.0f * Time.time ) : 1.0f );
			        }
			    }
			}
		}
	}

	private void Create( Rect _Rect, System.Collections.Generic.List<UIMenu.ButtonConfig> _ButtonConfigs, float _ButtonHeight, float _ButtonMargin )
	{
		Create( _Rect, _ButtonConfigs );
		OptimizeStrategy = UIOptimizeStrategy.Parallel;

		string[] buttonTexts = _ButtonConfigs.Select( b => Language.Get( b.Text ) ).ToArray();

		UIStyle style		= UIRender.GetStyle( "game_menu_button_active_poker_hd" );
		Vector2 buttonSize	= new Vector2( RectInLCS.width, _ButtonHeight );
		// Every button shares the style returned for the full set of labels, fitted to the area
		// inside the padding.
		style				= style.GetFitStyle( buttonTexts, buttonSize.x - style.Padding.horizontal, buttonSize.y - style.Padding.vertical );

		m_Buttons			= new System.Collections.Generic.List<UIButton>( _ButtonConfigs.Count );
		for ( int i = 0; i < _ButtonConfigs.Count; i++ )
		{
			// Button i sits at y = i * (height + margin), e.g. height 60 and margin 10 put the
			// third button at 140.
			m_Buttons.Add( UIButton.Create( this, "button", new Rect( new Vector2( 0.0f, i * ( _ButtonHeight + _ButtonMargin ) ), buttonSize ), buttonTexts[i], style, _ButtonConfigs[i].Action, UIButtonHoverModificator.DarkeningEffect ) );
		}
	}

	#endregion Methods
}
