/*
 * Builds the SD blackjack control bar with a fixed layout computed once in Create. A help button
 * sits bottom-left and a chat button bottom-right, with four control-button rects between them and
 * a 140-pixel gap in the middle. Create also builds the bet, insurance and decision groups and a
 * menu node holding screenshot, help, leave, standup and invite entries. The four rects are stored
 * in fields and returned unchanged by the overridden properties. A small desk-info class in the
 * same file reads the table's bet category.
 */
using System.Collections.Generic;
using UnityEngine;



public class GUIControlBarBlackjackSD : GUIControlBarBlackjack
{
    #region Controls

    private UINode m_BetButtons;

    private UINode m_InsuranceButtons;

    private UINode m_DecisionButtons;

    /// <summary>
    /// Bottom-row control rects filled in Create and served by the left and right rect properties;
    /// they stay empty until Create runs.
    /// </summary>
    private Rect m_l1;

    private Rect m_l2;

    private Rect m_r1;

    private Rect m_r2;

    #endregion

    #region Properties

    protected override UINode BetButtonsNode
    {
        get { return m_BetButtons; }
    }

    protected override UINode InsuranceButtonsNode
    {
        get { return m_InsuranceButtons; }
    }

    protected override UINode DecisionButtonsNode
    {
        get { return m_DecisionButtons; }
    }

    protected override UIStyle ControlButtonActiveStyle
    {
        get { return UIRender.GetStyle("blackjack_control_button_2_active"); }
    }
    protected override UIStyle ControlButtonInactiveStyle
    {
        get { return UIRender.GetStyle("blackjack_control_button_2_inactive"); }
    }

    protected override Rect LeftButtonRect1
    {
        get { return m_l1; }
    }
    protected override Rect LeftButtonRect2
    {
        get { return m_l2; }
    }
    protected override Rect RightButtonRect1
    {
        get { return m_r1; }
    }
    protected override Rect RightButtonRect2
    {
        get { return m_r2; }
    }
    /// <summary>
    /// SD never ignores free-chat notifications.
    /// </summary>
    public override bool IgnoreFreeChatNotification
    {
        get { return false; }
    }

    #endregion

    #region Additional Functions

    protected override void Create(Blackjack _Blackjack)
    {
        base.Create(_Blackjack);

        // All bottom-row buttons take their height from the active style's normal sprite and sit
        // flush with the camera's bottom edge at UICamera.height - bSize.
        var bSize = ControlButtonActiveStyle.GetSpriteSize(UIStyleStateType.Normal, UISuffix.None).height;
        var mbSize = new UISize(76, bSize);

        // Создаём кнопку хелпа в левом нижнем углу
        var helpButtonRect = new Rect(0, UICamera.height - bSize, mbSize.width, mbSize.height);

        // Создаём кнопку чата в правом нижнем углу
        var chatButtonRect = new Rect(UICamera.width - mbSize.width, helpButtonRect.y, mbSize.width, mbSize.height);

        // Число для упрощения расчётов
        var arg = (UnityEngine.Screen.width - helpButtonRect.xMax) - (UnityEngine.Screen.width - chatButtonRect.xMin);

        // The Screen.width terms cancel, so arg is chatButtonRect.xMin - helpButtonRect.xMax, the
        // free space between the corner buttons. After the 140-pixel centre gap it is split into
        // four widths. With a camera width of 1024: arg = 948 - 76 = 872 and w = (872 - 140) / 4 =
        // 183.
        var w = (arg - 140) / 4;

        // Создаём первые кнопки слева и справа
        m_l2 = new Rect(helpButtonRect.xMax, UICamera.height - bSize, w, bSize);
        // Continuing that example, l2 spans 76 to 259, l1 259 to 442, r1 582 to 765 and r2 765 to
        // 948, ending exactly at the chat button.
        m_l1 = new Rect(m_l2.xMax, UICamera.height - bSize, w, bSize);
        m_r1 = new Rect(m_l1.xMax + 140, UICamera.height - bSize, w, bSize);
        m_r2 = new Rect(m_r1.xMax, UICamera.height - bSize, w, bSize);

        // Кнопки ставок
        m_BetButtons = UINode.Create(this, "bet_buttons", RectInLCS);
        m_BetButtons.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        // Кнопки решений
        m_DecisionButtons = UINode.Create(this, "dec_buttons", RectInLCS);
        m_DecisionButtons.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        // Кнопки страховки
        m_InsuranceButtons = UINode.Create(this, "ins_buttons", RectInLCS);
        m_InsuranceButtons.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        CreateBetButtons();

        CreateInsuranceButtons();

        CreateDecisionButtons();

        // Хелп в левом нижнем углу
        UIControlBarButton2.Create(this, "help", helpButtonRect, string.Empty, UIRender.GetStyle("blackjack_control_button_help"), ControlButtonActiveStyle, ControlButtonInactiveStyle, () => true, null,
            () => UIDialogPaytable.Instantiate(m_Bj), UIButtonHoverModificator.BelowTextAppearingEffect).SetAlpha(0.85f);

        // Кнопка чата в правом нижнем углу
        ChatButton = UIControlBarButton2.Create(this, "chat", chatButtonRect, string.Empty, UIRender.GetStyle("blackjack_control_button_chat"), ControlButtonActiveStyle, ControlButtonInactiveStyle, () => true, null,
            () => m_Bj.ShowChat(), UIButtonHoverModificator.BelowTextAppearingEffect);
        // Both corner buttons are drawn at 0.85 alpha.
        ChatButton.SetAlpha(0.85f);

        // Добавлем кнопки хелпа и скриншота
        var menuButtons = UINode.Create(this, "GUIMenuButtons", Rect);
        menuButtons.OptimizeStrategy = UIOptimizeStrategy.Follow;
        // Screenshot and paytable actions are passed in as callbacks; the paytable dialog is the
        // same one the help button opens.
        GUIScreenButtonsWithHelpSD.Instantiate(menuButtons, _Blackjack, TakeScreenshot, () => UIDialogPaytable.Instantiate(_Blackjack), true);

        // Добавлем кнопки выхода, закрытия и пригласить
        GUIGameMenuSD.Instantiate(menuButtons,
            "menu",
            menuButtons.RectInLCS,
            _Blackjack,
            UIRender.GetStyle("blackjack_menu_button_sd"), new List<UIMenu.ButtonConfig>()
                                                           {
                                                               new UIMenu.ButtonConfig("GAME_MENU_LEAVE", () => m_Bj.QuitToMenu(false, m_Bj.IsNotNULL() && !m_Bj.Spectate)),
                                                               new UIMenu.ButtonConfig("GAME_MENU_STANDUP", m_Bj.StandupFromTable, () => !m_Bj.Spectate),
                                                               new UIMenu.ButtonConfig("GAME_MENU_INVITE", () => UIDialogTableInvite.Instantiate(m_Bj))
                                                           });
    }

    #endregion
}


/// <summary>
/// Деск инфо для блекджека
/// </summary>
public class GUIDeskInfoBlackjack : GUIDeskInfo
{
    #region Public Functions

    /// <summary>
    /// The table info must be a BlackjackTableInfo; otherwise the as cast yields null and reading
    /// Category throws. The category's minimum bet and total are passed to the base Init.
    /// </summary>
    public void Init(Blackjack _Table)
    {
        var category = (_Table.Session.Table as BlackjackTableInfo).Category;

        Init(category.MinBet, category.Total);
    }

    #endregion
}
