/*
 * Builds a speech-bubble prompt with question text and localized Yes and No buttons on its right
 * side. All geometry is derived from the node rect through the margin properties. The buttons are
 * right-aligned between the top and bottom margins, with No to the left of Yes, and the label
 * spans from the left edge up to No's left edge.
 */
using System;
using UnityEngine;

public class UIMessageQuestion : UINode
{
    #region Properties

    private int TopMargin
    {
        get
        {
            return AppConfig.IS_HD ? 18 : 18;
        }
    }

    private int BottomMargin
    {
        get
        {
            return AppConfig.IS_HD ? 22 : 22;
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
            return 5;
        }
    }

    private int ButtonWidth
    {
        get
        {
            return AppConfig.IS_HD ? 145 : 110;
        }
    }

    private int TextHeight
    {
        get
        {
            // Height between the margins, e.g. a 100-high rect gives 100 - 40 = 60.
            return Mathf.FloorToInt( RectInLCS.height ) - ( TopMargin + BottomMargin );
        }
    }

    private Rect YesButtonRect
    {
        get
        {
            // One unit taller than the text height.
            return new Rect( RectInLCS.xMax - ButtonWidth - RightMargin, RectInLCS.y + TopMargin, ButtonWidth, TextHeight + 1 );
        }
    }

    private Rect NoButtonRect
    {
        get
        {
            // One button width plus the 5-unit gap further left than Yes, e.g. HD with x 0 and
            // xMax 600 puts Yes at 413 and No at 263.
            return new Rect( RectInLCS.xMax - ButtonWidth * 2 - RightMargin - HorizontalMargin, RectInLCS.y + TopMargin, ButtonWidth, TextHeight + 1 );
        }
    }

    private Rect LabelRect
    {
        get
        {
            // Width is taken as No's xMin; y moves by the bubble style's top padding minus its
            // bottom padding.
            return new Rect( RectInLCS.xMin, RectInLCS.yMin - BubbleStyle.Padding.bottom + BubbleStyle.Padding.top, NoButtonRect.xMin, RectInLCS.height );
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

    public static UIMessageQuestion Create( UINode _Group, string _ID, Rect _Rect, string _Text, Action _YesButtonAction, Action _NoButtonAction )
    {
        UIMessageQuestion obj = UITools.CreateObject<UIMessageQuestion>( _Group, _ID );
        obj.Create( _Rect, _Text, _YesButtonAction, _NoButtonAction );
        return obj;
    }

    public void Create( Rect _Rect, string _Text, Action _YesButtonAction, Action _NoButtonAction )
    {
        base.Create( _Rect );

        UIImage.Create( this, "background", RectInLCS, BubbleStyle );

        UIText.Create( this, "text", LabelRect, _Text, UIRender.GetStyle( "message_question_text" ) );
        // Button labels are upper-cased with the invariant culture.
        UIButton.Create( this, "yes_button", YesButtonRect, Language.Get( "DIALOG_QUIT_YES" ).ToUpperInvariant(), UIRender.GetStyle( "messages_question_button" ), _YesButtonAction );
        UIButton.Create( this, "no_button", NoButtonRect, Language.Get( "DIALOG_QUIT_NO" ).ToUpperInvariant(), UIRender.GetStyle( "messages_question_button" ), _NoButtonAction );
    }

    #endregion Methods
}
