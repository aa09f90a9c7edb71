/*
 * Builds a rating bubble with a text label, five star buttons and a send button that passes on the
 * chosen rating. Each star place holds an empty and a full button stacked on the same rect, and
 * SelectButton shows full stars up to the picked one and empty stars after it. m_SelectedStar is 0
 * until a star is chosen and 1 to 5 afterwards. The send action reads it at the moment of the
 * press.
 */
using System;
using UnityEngine;

public class UIMessageRateField : UINode
{
    private UIButton[] m_StarButtonsEmpty;
    private UIButton[] m_StarButtonsFull;

    /// <summary>
    /// 0 means no star has been chosen; the send button passes it on unchanged.
    /// </summary>
    private int m_SelectedStar = 0;

    #region Properties

    private int TopMargin
    {
        get
        {
            return AppConfig.IS_HD ? 24 : 24;
        }
    }

    private int BottomMargin
    {
        get
        {
            return AppConfig.IS_HD ? 28 : 28;
        }
    }

    private int RightMargin
    {
        get
        {
            return 42;
        }
    }

    private int HorizontalMargin
    {
        get
        {
            return 19;
        }
    }

    private int ButtonWidth
    {
        get
        {
            return AppConfig.IS_HD ? 150 : 130;
        }
    }

    private int ButtonHeight
    {
        get
        {
            // Stars are squares with this side, e.g. a 100-high rect gives 100 - 52 = 48.
            return Mathf.FloorToInt( RectInLCS.height ) - ( TopMargin + BottomMargin );
        }
    }

    private Rect SendButtonRect
    {
        get
        {
            return new Rect( RectInLCS.xMax - ButtonWidth - RightMargin, RectInLCS.y + TopMargin, ButtonWidth, ButtonHeight );
        }
    }

    private Rect LabelRect
    {
        get
        {
            // The label is as wide as the first star's left edge.
            return new Rect( RectInLCS.xMin, RectInLCS.yMin, StarButtonRect( 0 ).xMin, RectInLCS.height );
        }
    }

    private UIStyle BubbleStyle
    {
        get
        {
            return UIRender.GetStyle( "messages_newmsg_bubble" + ( AppConfig.IS_HD ? "_hd" : "" ) );
        }
    }

    #endregion Properties

    #region Methods

    public static UIMessageRateField Create( UINode _Group, string _ID, Rect _Rect, string _Text, Action<int> _SendButtonAction )
    {
        UIMessageRateField obj = UITools.CreateObject<UIMessageRateField>( _Group, _ID );
        obj.Create( _Rect, _Text, _SendButtonAction );
        return obj;
    }

    public void Create( Rect _Rect, string _Text, Action<int> _SendButtonAction )
    {
        base.Create( _Rect );

        UIImage.Create( this, "background", RectInLCS, BubbleStyle );

        UIText.Create( this, "text", LabelRect, _Text, UIRender.GetStyle( "message_question_text" ) );
        UIButton.Create( this, "send_button", SendButtonRect, Language.Get( "MESSAGES_SEND_MESSAGE_BUTTON" ), UIRender.GetStyle( "messages_question_button" ), () => _SendButtonAction( m_SelectedStar ) );


        m_StarButtonsEmpty = new UIButton[5];
        m_StarButtonsFull = new UIButton[5];

        for ( int i = 0; i < m_StarButtonsEmpty.Length; i++ )
        {
            // Copied on each pass so every lambda keeps its own index rather than the final value
            // of i.
            int selectedIndex = i;
            m_StarButtonsEmpty[i] = UIButton.Create( this, i.ToString(), StarButtonRect( i ), string.Empty, UIRender.GetStyle( "messages_rate_star_empty" ), () => { SelectButton( selectedIndex ); } );
            m_StarButtonsFull[i] = UIButton.Create( this, "star_button_" + ( i + 1 ).ToString(), StarButtonRect( i ), string.Empty, UIRender.GetStyle( "messages_rate_star_full" ), () => { SelectButton( selectedIndex ); } );
            // Full stars start hidden, so the field opens with no rating shown.
            m_StarButtonsFull[i].gameObject.SetActive( false );
        }
    }

    #endregion Methods

    private Rect StarButtonRect( int _starNumber )
    {
        // Stars run leftward from the send button: star n starts 5 - n sides left of the gap. E.g.
        // with xMax 700, HD width 150 and side 48, star 0 sits at 249 and star 4 ends at 489, 19
        // left of the send button.
        return new Rect( RectInLCS.xMax - ButtonWidth - RightMargin - HorizontalMargin - ( ( 5 - _starNumber ) * ButtonHeight ), RectInLCS.y + TopMargin, ButtonHeight, ButtonHeight );
    }

    private void SelectButton( int _buttonIndex )
    {
        // Stores a 1-based rating, e.g. index 2 gives 3 stars.
        m_SelectedStar = _buttonIndex + 1;

        for ( int i = 0; i < m_StarButtonsEmpty.Length; i++ )
        {
            // Stars 0 through the picked index show full and the rest show empty.
            bool buttonState = i <= _buttonIndex;
            m_StarButtonsFull[i].gameObject.SetActive( buttonState );
            m_StarButtonsEmpty[i].gameObject.SetActive( !buttonState );
        }
    }
}
