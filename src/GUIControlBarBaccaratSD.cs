/*
 * Builds the SD baccarat control bar with a fixed layout computed once in Create. It places four
 * decision buttons along the bottom between a left stat button and a right chat button, with a
 * screen-buttons group, a stat bar and the game menu on a second node. The Left/Right rect
 * properties return the stored rects, and chat goes to m_Baccarat.ShowChat.
 */
using UnityEngine;
using System;

public class GUIControlBarBaccaratSD : GUIControlBarBaccarat
{
    UINode m_DecisionButtons;

    /// <summary>
    /// Filled in by Create; the rect properties return them as they are, so they stay empty until
    /// Create runs.
    /// </summary>
    Rect m_R1, m_L1, m_R2, m_L2;

    protected override UIStyle ControlButtonActiveStyle
    {
        get { return UIRender.GetStyle("bcc_control_button_2_active"); }
    }

    protected override UIStyle ControlButtonInactiveStyle
    {
        get { return UIRender.GetStyle("bcc_control_button_2_inactive"); }
    }

    protected override UINode BetButtonsNode
    {
        get
        {
            return m_DecisionButtons;
        }
    }
    
    protected override Rect	LeftButtonRect1
    {
        get { return m_L1; }
    }
    protected override Rect	LeftButtonRect2
    {
        get { return m_L2; }
    }
    protected override Rect	RightButtonRect1
    {
        get { return m_R1; }
    }
    protected override Rect	RightButtonRect2
    {
        get { return m_R2; }
    }

    public override bool IgnoreFreeChatNotification
    {
        get
        {
            return false;
        }
    }

    public override void OpenChat(string _Text)
    {
        m_Baccarat.ShowChat(_Text);
    }

    protected override void Create(Baccarat _Baccarat)
    {
        base.Create(_Baccarat);

        // Bar height comes from the active style's sprite; the two corner buttons are 76 wide.
        float h = ControlButtonActiveStyle.GetSpriteSize().height;
        UISize s = new UISize(76f, h);

        // rChat sits in the bottom-left corner and rStat in the bottom-right; the chat button
        // below uses rStat and the stat button uses rChat.
        Rect rChat = new Rect(0, UICamera.height - h, s.width, s.height);
        Rect rStat = new Rect(UICamera.width - s.width, rChat.y, s.width, s.height);

        // The Screen.width terms cancel, leaving the gap between the corner rects; a 140 gap is
        // kept in the middle and the rest split four ways. With a camera width of 1024, f = 948 -
        // 76 = 872 and width = (872 - 140) / 4 = 183, so L2 starts at 76, L1 at 259, R1 at 582 and
        // R2 at 765, ending at 948.
        float f = Screen.width - (rChat.xMax) - (Screen.width - rStat.xMin);
        float width = (f - 140f)/4;

        m_L2 = new Rect(rChat.xMax, UICamera.height - h, width, h);
        m_L1 = new Rect(m_L2.xMax, UICamera.height - h, width, h);

        m_R1 = new Rect(m_L1.xMax + 140f, UICamera.height - h, width, h);
        m_R2 = new Rect(m_R1.xMax, UICamera.height - h, width, h);

        m_DecisionButtons = UINode.Create(this, "dec_buttons", RectInLCS, false);
        m_DecisionButtons.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        CreateDecisionButtons();

        ChatButton = UIControlBarButton2.Create
        (
            this, "chat",
            rStat,
            String.Empty,
            UIRender.GetStyle("bcc_control_button_chat"),
            ControlButtonActiveStyle, ControlButtonInactiveStyle,
            () => true, null,
            () => OpenChat(null),
            UIButtonHoverModificator.BelowTextAppearingEffect
        );
        ChatButton.SetAlpha(0.85f);

        UIControlBarButton2 statButton = UIControlBarButton2.Create
        (
            this, "stat",
            rChat,
            String.Empty,
            UIRender.GetStyle("bcc_control_button_stat"),
            ControlButtonActiveStyle, ControlButtonInactiveStyle,
            () => true, null,
            () => UIDialogBccStat.Instantiate((m_Baccarat.Session.Table as BaccaratTableInfo).Stat, m_Baccarat, true),
            UIButtonHoverModificator.BelowTextAppearingEffect
        );
        statButton.SetAlpha(0.85f);

       
        UINode rightButtonsNode = UINode.Create(this, "GUIMenuButtons", Rect, false);
        rightButtonsNode.OptimizeStrategy = UIOptimizeStrategy.Follow;

        GUIScreenButtonsWithHelpSD.Instantiate(rightButtonsNode, m_Baccarat, TakeScreenshot, () => UIDialogBccPaytable.Instantiate(m_Baccarat), true);

		float LobbyButtonWidth = 186f;
		float LobbyButtonHeight = LobbyButtonWidth/1.53f;

		// The stat bar is 186 by about 121.6 (186 / 1.53); its first position is 20 units in from
		// the right edge and its second lies beyond the right edge plus the screen offset.
		UIBccStatBar.Create(rightButtonsNode, "stat_bar", new UISize(LobbyButtonWidth, LobbyButtonHeight), new Vector2(RectInLCS.width - LobbyButtonWidth - 20f, 70f), new Vector2(RectInLCS.width + 10f +  UICamera.ScreenRectOffset.right, 70f), m_Baccarat);

        GUIGameMenuSD.Instantiate(rightButtonsNode, "game_menu", RectInLCS, m_Baccarat, UIRender.GetStyle("game_menu_button"), m_Baccarat.MenuButtonConfigs);
    }
}
