/*
 * Builds the HD blackjack control bar. It creates the bet, decision and insurance button groups
 * under one moving node, two side panels of small buttons, a block of deferred-action toggles, a
 * chat panel and a two-item menu. It then registers each control with a screen animator under a
 * button type. The animator supplies every rect for the current screen mode, so it must exist
 * before any layout lookup, and controls can only be registered after they are built. Layout and
 * chat clicks switch the animator's screen mode and remember the previous one so that closing the
 * chat can restore it. Every frame, OnUpdate folds the toggle states into a deferred-action flag
 * set and pushes it to the manual player when it differs.
 */
using UnityEngine;

public class GUIControlBarBlackjackHD : GUIControlBarBlackjack
{
    #region Controls

    private UINode m_BetButtons;

    private UINode m_InsuranceButtons;

    private UINode m_DecisionButtons;

    /// <summary>
    /// Holds the left and right side panels; unlike the button groups it uses the Follow strategy
    /// instead of Parallel.
    /// </summary>
    private UINode m_StaticButtonsNode;

    private UINode m_DeferedButtonsNode;

    private UINode m_LeftMiscButtons;

    private UINode m_RightMiscButtons;

    /// <summary>
    /// Common parent of the bet, decision, insurance, static and deferred groups, all sized to the
    /// whole bar rect.
    /// </summary>
    private UINode m_ControlButtonsMovingNode;

    private GUIBlackjackControlBarAnimatorHD m_ScreenAnimator;

    /// <summary>
    /// Mode saved just before the chat opens or the layout cycles; the chat's close callback hands
    /// it back to the animator. Until first assigned it holds the enum's zero value.
    /// </summary>
    private BlackjackScreenMode m_PrevScreenMode;

    private UIChatHD m_Chat;

    /// <summary>
    /// The three auto toggles are read by GetDeferedActions, which null-checks them, so it can run
    /// before CreateDeferedButtons.
    /// </summary>
    private UIControlBarButton2 m_AutoRepeatButton;

    private UIControlBarButton2 m_AutoInsuranceButton;

    private UIControlBarButton2 m_AutoSplitButton;

    private UIControlBarButton2 m_CameraAnimationToggle;

    private UIImage m_DeferedActionsBackground;

    #endregion

    #region Properties

    private BlackjackSettings Settings
    {
        get { return BlackjackSettings.Instance; }
    }

    public override bool ShowHandEnable
    {
        // True while the toggle is still null, so the hand is shown before CreateDeferedButtons
        // runs; afterwards it follows the toggle.
        get { return m_CameraAnimationToggle.IsNULL() || m_CameraAnimationToggle.Toggled; }
    }

    /// <summary>
    /// Shared 36x36 size for the four side-panel buttons, also used to centre them in their panel.
    /// </summary>
    private UISize MiscButtonSize
    {
        get { return new UISize(36, 36); }
    }

    protected override UIStyle ControlButtonActiveStyle
    {
        get { return UIRender.GetStyle("blackjack_control_button_2_active_hd"); }
    }
    protected override UIStyle ControlButtonInactiveStyle
    {
        get { return UIRender.GetStyle("blackjack_control_button_2_inactive_hd"); }
    }

    /// <summary>
    /// The left rects map crosswise to animator slots (LeftButtonRect1 reads ControlButton2,
    /// LeftButtonRect2 reads ControlButton1), while the right rects map directly to slots 3 and 4;
    /// each call asks the animator, so the rects follow the current screen mode.
    /// </summary>
    protected override Rect LeftButtonRect1
    {
        get { return m_ScreenAnimator.GetRectForCurrentMode(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton2); }
    }
    protected override Rect LeftButtonRect2
    {
        get { return m_ScreenAnimator.GetRectForCurrentMode(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton1); }
    }
    protected override Rect RightButtonRect1
    {
        get { return m_ScreenAnimator.GetRectForCurrentMode(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton3); }
    }
    protected override Rect RightButtonRect2
    {
        get { return m_ScreenAnimator.GetRectForCurrentMode(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton4); }
    }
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

    /// <summary>
    /// Centres the raise control horizontally on RaiseRect and places it directly above it. For
    /// example, RaiseRect x 100 width 200 with a control width of 120 gives x = 100 + 0.5 * 80 =
    /// 140, and y = RaiseRect.y minus the control height, so its bottom edge meets RaiseRect's top.
    /// </summary>
    public override Rect RaiseControlRect
    {
        get
        {
            var x = RaiseRect.x + 0.5f * (RaiseRect.width - GUIBlackjackControlBarAnimatorHD.RaiseControlSize.width);

            var y = RaiseRect.y - GUIBlackjackControlBarAnimatorHD.RaiseControlSize.height;

            return new Rect(x, y, GUIBlackjackControlBarAnimatorHD.RaiseControlSize.width, GUIBlackjackControlBarAnimatorHD.RaiseControlSize.height);
        }
    }

    public override bool IgnoreFreeChatNotification
    {
        get { return m_ScreenAnimator.IgnoreFreeChatNotification; }
    }

    #endregion

    #region Destroy

    /// <summary>
    /// Removes the two chat handlers added in Create; the null check covers destruction before
    /// Create assigned the animator.
    /// </summary>
    protected override void DoDestroy()
    {
        base.DoDestroy();

        if (m_ScreenAnimator.IsNotNULL())
        {
            m_ScreenAnimator.ChatOpened -= OnChatOpened;

            m_ScreenAnimator.ChatClosed -= OnChatClosed;
        }
    }

    #endregion

    #region State machine

    /// <summary>
    /// Fills and opens the chat only if it exists, but switches the animator to OpenChat mode (not
    /// instantly) in either case.
    /// </summary>
    public void OpenChat(string _Text)
    {
        if (m_Chat.IsNotNULL())
        {
            m_Chat.SetTextAndOpen(_Text);
        }

        OpenChat(false);
    }

    /// <summary>
    /// Both the check and the push recompute the flags from the toggles. The push happens only when
    /// the player's current value differs, so unchanged frames cost no call.
    /// </summary>
    protected override void OnUpdate()
    {
        base.OnUpdate();

        if ((ManualPlayer != null) && (ManualPlayer.DeferredAction != GetDeferedActions()))
        {
            ManualPlayer.SetDeferredAction(GetDeferedActions());
        }
    }

    #endregion

    #region Additional Functions

    /// <summary>
    /// The order matters: the base bar is built first, and the animator is created before any
    /// GetRectForCurrentMode call. Every control then exists before the registration block at the
    /// end.
    /// </summary>
    protected override void Create(Blackjack _Blackjack)
    {
        base.Create(_Blackjack);

        m_ScreenAnimator = GUIBlackjackControlBarAnimatorHD.Instantiate(this);

        m_ScreenAnimator.ChatOpened += OnChatOpened;

        m_ScreenAnimator.ChatClosed += OnChatClosed;

        m_ControlButtonsMovingNode = UINode.Create(this, "control_buttons_moving", RectInLCS);

        // Кнопки ставок
        m_BetButtons = UINode.Create(m_ControlButtonsMovingNode, "bet_buttons", RectInLCS);
        m_BetButtons.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        // Кнопки решений
        m_DecisionButtons = UINode.Create(m_ControlButtonsMovingNode, "dec_buttons", RectInLCS);
        m_DecisionButtons.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        // Кнопки страховки
        m_InsuranceButtons = UINode.Create(m_ControlButtonsMovingNode, "ins_buttons", RectInLCS);
        m_InsuranceButtons.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        CreateBetButtons();

        CreateDecisionButtons();

        CreateInsuranceButtons();

        m_StaticButtonsNode = UINode.Create(m_ControlButtonsMovingNode, "static_buttons", RectInLCS);
        m_StaticButtonsNode.OptimizeStrategy = UIOptimizeStrategy.Follow;

        // Кнопки в боковых панелях
        m_LeftMiscButtons = UINode.Create(m_StaticButtonsNode, "left_misc_buttons", m_ScreenAnimator.GetRectForCurrentMode(GUIBlackjackControlBarAnimatorHD.ButtonType.LeftMiscButtons));

        m_RightMiscButtons = UINode.Create(m_StaticButtonsNode, "right_misc_buttons", m_ScreenAnimator.GetRectForCurrentMode(GUIBlackjackControlBarAnimatorHD.ButtonType.RightMiscButtons));

        // RectOffset.Add grows the panel rect by 4 pixels on the left and right, so each
        // background is 8 pixels wider than its panel. IgnoreEvents stops the backgrounds from
        // taking input.
        var leftMiscButtonsBg = UIImage.Create(m_LeftMiscButtons, "left_misc_buttons_bg", new RectOffset(4, 4, 0, 0).Add(m_LeftMiscButtons.RectInLCS), UIRender.GetStyle("blackjack_control_button_2_misc_hd"));

        var rightMiscButtonsBg = UIImage.Create(m_RightMiscButtons, "right_misc_buttons_bg", new RectOffset(4, 4, 0, 0).Add(m_RightMiscButtons.RectInLCS), UIRender.GetStyle("blackjack_control_button_2_misc_hd"));

        leftMiscButtonsBg.IgnoreEvents = true;
        rightMiscButtonsBg.IgnoreEvents = true;

        // Needs both side panels to exist, because the button positions come from the panels'
        // rects.
        CreateMiscButtons();

        // Отложенные действия
        CreateDeferedButtons();

        // Чат
        m_Chat = UIChatHD.Instantiate(this, m_Bj, "Chat", RectInLCS, m_ScreenAnimator.GetRectForCurrentMode(GUIBlackjackControlBarAnimatorHD.ButtonType.Chat), OpenChat,
            () => m_ScreenAnimator.SetScreenMode(m_PrevScreenMode, false, false));
        // Exposes the chat's own button as the base ChatButton so it can be registered with the
        // animator below.
        ChatButton = m_Chat.Chat;

        // Кнопки меню
        var menuNode = UINode.Create(this, "menu_node", m_ScreenAnimator.GetRectForCurrentMode(GUIBlackjackControlBarAnimatorHD.ButtonType.MenuButtons));
        menuNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        // Both labels go into one GetFitStyle call, giving a single fitted style that both menu
        // buttons use within the node width and the 48-pixel height, minus padding.
        var titles = new[]
                     {
                         Language.Get("GAME_MENU_STANDUP"),
                         Language.Get("GAME_MENU_LEAVE"),
                     };

        float width = menuNode.RectInLCS.width;

        // The standup button is placed at y 44, so the two 48-high buttons overlap by 4 pixels.
        float height = 48;

        var activeStyle = ControlButtonActiveStyle.GetFitStyle(titles, width - ControlButtonActiveStyle.Padding.horizontal, height - ControlButtonActiveStyle.Padding.vertical);
        var inactiveStyle = ControlButtonInactiveStyle.GetFitStyle(titles, width - ControlButtonInactiveStyle.Padding.horizontal, height - ControlButtonInactiveStyle.Padding.vertical);

        UIControlBarButton2.Create(menuNode, "leave_button", new Rect(0, 0, width, height), Language.Get("GAME_MENU_LEAVE"), UIStyle.none, activeStyle, inactiveStyle, () => true, null,
            () => m_Bj.QuitToMenu(false, m_Bj.IsNotNULL() && !m_Bj.Spectate),
            UIButtonHoverModificator.BelowTextAppearingEffect);

        // StandupResolver returns false for spectators.
        UIControlBarButton2.Create(menuNode, "standup_button", new Rect(0, 44, width, height), Language.Get("GAME_MENU_STANDUP"), UIStyle.none, activeStyle, inactiveStyle, StandupResolver, null,
            m_Bj.StandupFromTable, UIButtonHoverModificator.BelowTextAppearingEffect);

        // Регистрируем всё в аниматоре

        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.MenuButtons, menuNode);

        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.Chat, ChatButton);

        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton1, ButtonSplit);

        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton1, ButtonUndoBetDublicate);

        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton1, ButtonMinBet);

        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton2, ButtonDoubleBetWithRaise);

        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton2, ButtonStand);

        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton2, ButtonDeclineInsurance);

        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton3, ButtonHit);

        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton3, ButtonAcceptInsurance);

        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton2, ButtonMaxBet);

        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.RaiseControl, RaiseMovingNode);

        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton4, ButtonDoubleDown);

        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton4, ButtonDoubleBetDublicate);

        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton4, ButtonRepeatBetWithRaise);

        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.AutoSplitToggle, m_AutoSplitButton);

        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.AutoInsuranceToggle, m_AutoInsuranceButton);

        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.AutoBetToggle, m_AutoRepeatButton);

        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.CameraAnimationToggle, m_CameraAnimationToggle);

        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.DeferedActionsButtons, m_DeferedButtonsNode);

        // The background and the toggle node share the DeferedActionsButtons type, so they move
        // together.
        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.DeferedActionsButtons, m_DeferedActionsBackground);

        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.LeftMiscButtons, m_LeftMiscButtons);

        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.RightMiscButtons, m_RightMiscButtons);
    }

    private void CreateMiscButtons()
    {
        // Each side-panel button is centred horizontally at (panel width - 36) / 2. The top button
        // sits 10 pixels below the panel top and the bottom one at height - 36 - 10. For a 44x200
        // panel that gives x 4, with y 10 and 154.
        UIControlBarButton2.Create(m_RightMiscButtons, "layout_btn", new Rect((m_RightMiscButtons.Rect.width - MiscButtonSize.width) / 2, 10, MiscButtonSize.width, MiscButtonSize.height), string.Empty, UIRender.GetStyle("game_control_button_misc_layout_hd"), UIStyle.none,
            ControlButtonInactiveStyle, () => true, null, OnChangeLayoutClick, UIButtonHoverModificator.BelowTextAppearingEffect);

        UIControlBarButton2.Create(m_RightMiscButtons, "lock_chat", new Rect((m_RightMiscButtons.Rect.width - MiscButtonSize.width) / 2, m_RightMiscButtons.Rect.height - MiscButtonSize.height - 10, MiscButtonSize.width, MiscButtonSize.height), string.Empty, UIRender.GetStyle("game_control_button_misc_lockchat_hd"), UIStyle.none,
            ControlButtonInactiveStyle, () => true, null, OnLockchatClick, UIButtonHoverModificator.BelowTextAppearingEffect);

        var screenshotButtonRect = new Rect((m_LeftMiscButtons.RectInLCS.width - MiscButtonSize.width) / 2, 10, MiscButtonSize.width, MiscButtonSize.height);

        // Declared before assignment so the click lambda can capture the button and read its
        // world-space centre at click time.
        UIControlBarButton2 screenshotButton = null;

        screenshotButton = UIControlBarButton2.Create(m_LeftMiscButtons, "screenshot", screenshotButtonRect, string.Empty, UIRender.GetStyle("game_control_button_misc_screenshot_hd"), UIStyle.none, ControlButtonInactiveStyle, ScreenshotResolver, null,
            () => TakeScreenshot(screenshotButton.RectInWCS.center), UIButtonHoverModificator.BelowTextAppearingEffect);

        UIControlBarButton2.Create(m_LeftMiscButtons, "paytables", new Rect((m_LeftMiscButtons.Rect.width - MiscButtonSize.width) / 2, m_LeftMiscButtons.Rect.height - MiscButtonSize.height - 10, MiscButtonSize.width, MiscButtonSize.height), string.Empty,
            UIRender.GetStyle("blackjack_control_button_misc_paytable_hd"), UIStyle.none, UIStyle.none,()=>true,null,
           () => UIDialogPaytable.Instantiate(m_Bj), UIButtonHoverModificator.BelowTextAppearingEffect);
    }

    /// <summary>
    /// In HD the control buttons are never hidden.
    /// </summary>
    protected override bool NeedToHideControlButton()
    {
        return false;
    }

    /// <summary>
    /// Forward the animator's animation-finished events to the chat so it can finish its open or
    /// close work.
    /// </summary>
    private void OnChatOpened()
    {
        m_Chat.AnimationOpenFinished();
    }
    private void OnChatClosed()
    {
        m_Chat.AnimationCloseFinished();
    }

    /// <summary>
    /// Cycles LeftChat to RightChat to CenterChat to CenterChatReflect and back to LeftChat. It is
    /// ignored while the chat is open, so the mode saved for chat close is not overwritten with
    /// OpenChat. Any other mode leaves the screen unchanged but is still stored in
    /// m_PrevScreenMode.
    /// </summary>
    private void OnChangeLayoutClick()
    {
        if (m_ScreenAnimator.ScreenMode == BlackjackScreenMode.OpenChat)
        {
            return;
        }

        m_PrevScreenMode = m_ScreenAnimator.ScreenMode;

        switch (m_PrevScreenMode)
        {
            case BlackjackScreenMode.LeftChat:
                m_ScreenAnimator.SetScreenMode(BlackjackScreenMode.RightChat, true, false);

                break;

            case BlackjackScreenMode.RightChat:
                m_ScreenAnimator.SetScreenMode(BlackjackScreenMode.CenterChat, true, false);

                break;

            case BlackjackScreenMode.CenterChat:
                m_ScreenAnimator.SetScreenMode(BlackjackScreenMode.CenterChatReflect, true, false);

                break;

            case BlackjackScreenMode.CenterChatReflect:
                m_ScreenAnimator.SetScreenMode(BlackjackScreenMode.LeftChat, true, false);

                break;
        }
    }

    /// <summary>
    /// The early return keeps m_PrevScreenMode holding the pre-chat mode when OpenChat is requested
    /// twice.
    /// </summary>
    private void OpenChat(bool _Instant)
    {
        if (m_ScreenAnimator.ScreenMode == BlackjackScreenMode.OpenChat)
        {
            return;
        }

        m_PrevScreenMode = m_ScreenAnimator.ScreenMode;

        m_ScreenAnimator.SetScreenMode(BlackjackScreenMode.OpenChat, false, _Instant);
    }

    /// <summary>
    /// Создаёт кнопки отложенного действия
    /// </summary>
    private void CreateDeferedButtons()
    {
        // Фон
        m_DeferedActionsBackground = UIImage.Create(m_ControlButtonsMovingNode, "defered_btn_bg", m_ScreenAnimator.GetRectForCurrentMode(GUIBlackjackControlBarAnimatorHD.ButtonType.DeferedActionsButtons), UIRender.GetStyle("blackjack_control_button_2_misc_bg_hd"));

        m_DeferedButtonsNode = UINode.Create(m_ControlButtonsMovingNode, "def_buttons", m_ScreenAnimator.GetRectForCurrentMode(GUIBlackjackControlBarAnimatorHD.ButtonType.DeferedActionsButtons));

        //Автосплит
        m_AutoSplitButton = UIControlBarButton2.Create(m_DeferedButtonsNode, "auto_split", m_ScreenAnimator.GetRectForCurrentMode(GUIBlackjackControlBarAnimatorHD.ButtonType.AutoSplitToggle), Language.Get("BLACKJACK_AUTO_SPLIT"), UIStyle.none,
            UIRender.GetStyle("blackjack_control_button_2_def_active_hd"), UIRender.GetStyle("blackjack_control_button_2_def_inactive_hd"), AutoSplitResolver, null, OnAutoSplitClick, UIButtonHoverModificator.BelowTextAppearingEffect);
        // Split, insurance and camera toggles start from the persistent settings. The auto-repeat
        // toggle has no setting and keeps the button's default state.
        m_AutoSplitButton.Toggled = Settings.AutoSplit;

        //Автострахавка
        m_AutoInsuranceButton = UIControlBarButton2.Create(m_DeferedButtonsNode, "auto_insurance", m_ScreenAnimator.GetRectForCurrentMode(GUIBlackjackControlBarAnimatorHD.ButtonType.AutoInsuranceToggle), Language.Get("BLACKJACK_AUTO_INSURANCE"), UIStyle.none,
            UIRender.GetStyle("blackjack_control_button_2_def_active_hd"), UIRender.GetStyle("blackjack_control_button_2_def_inactive_hd"), AutoInsuranceResolver, null, OnAutoInsuranceClick, UIButtonHoverModificator.BelowTextAppearingEffect);
        m_AutoInsuranceButton.Toggled = Settings.AutoInsurance;

        //Автоповтор ставки
        m_AutoRepeatButton = UIControlBarButton2.Create(m_DeferedButtonsNode, "auto_bet", m_ScreenAnimator.GetRectForCurrentMode(GUIBlackjackControlBarAnimatorHD.ButtonType.AutoBetToggle), Language.Get("BLACKJACK_AUTO_REPEAT"), UIStyle.none,
            UIRender.GetStyle("blackjack_control_button_2_def_active_hd"), UIRender.GetStyle("blackjack_control_button_2_def_inactive_hd"), AutoRepeatResolver, null, OnAutoRepeatClick, UIButtonHoverModificator.BelowTextAppearingEffect);

        //Анимация камеры
        m_CameraAnimationToggle = UIControlBarButton2.Create(m_DeferedButtonsNode, "camera_anim_toggle", m_ScreenAnimator.GetRectForCurrentMode(GUIBlackjackControlBarAnimatorHD.ButtonType.CameraAnimationToggle), Language.Get("BLACKJACK_SHOW_HAND_TOGGLE"), UIStyle.none,
            UIRender.GetStyle("blackjack_control_button_2_def_active_hd"), UIRender.GetStyle("blackjack_control_button_2_def_inactive_hd"), CameraAnimationResolver, null, OnCameraAnimationClick, UIButtonHoverModificator.BelowTextAppearingEffect);
        m_CameraAnimationToggle.Toggled = Settings.ZoomCamera;
    }

    /// <summary>
    /// Only stores the setting; it does not touch the player's deferred actions.
    /// </summary>
    private void OnCameraAnimationClick(bool _Toggle)
    {
        Settings.ZoomCamera = _Toggle;
    }

    /// <summary>
    /// Stores the setting, then pushes the whole flag set rather than just the split bit.
    /// </summary>
    private void OnAutoSplitClick(bool _Toggle)
    {
        Settings.AutoSplit = _Toggle;

        if (ManualPlayer != null)
        {
            ManualPlayer.SetDeferredAction(GetDeferedActions());
        }
    }
    /// <summary>
    /// The split, repeat, camera and insurance resolvers all return true only while a manual player
    /// exists.
    /// </summary>
    private bool AutoSplitResolver()
    {
        return ManualPlayer != null;
    }

    /// <summary>
    /// Auto-repeat is not persisted; the toggle state reaches the player only through the flag set.
    /// </summary>
    private void OnAutoRepeatClick(bool _Toggle)
    {
        if (ManualPlayer != null)
        {
            ManualPlayer.SetDeferredAction(GetDeferedActions());
        }
    }
    private bool AutoRepeatResolver()
    {
        return ManualPlayer != null;
    }

    private bool CameraAnimationResolver()
    {
        return ManualPlayer != null;
    }

    private void OnAutoInsuranceClick(bool _Toggle)
    {
        Settings.AutoInsurance = _Toggle;

        if (ManualPlayer != null)
        {
            ManualPlayer.SetDeferredAction(GetDeferedActions());
        }
    }
    private bool AutoInsuranceResolver()
    {
        return ManualPlayer != null;
    }

    private bool StandupResolver()
    {
        return !m_Bj.Spectate;
    }

    /// <summary>
    /// ORs one flag per toggled button. For example, repeat and insurance on gives REPEAT |
    /// INSURANCE, while no toggles, or toggles not yet created, give NONE.
    /// </summary>
    private BlackjackDeferedAction GetDeferedActions()
    {
        var result = BlackjackDeferedAction.NONE;

        if (m_AutoRepeatButton.IsNotNULL() && m_AutoRepeatButton.Toggled)
        {
            result |= BlackjackDeferedAction.REPEAT;
        }
        if (m_AutoSplitButton.IsNotNULL() && m_AutoSplitButton.Toggled)
        {
            result |= BlackjackDeferedAction.SPLIT;
        }
        if (m_AutoInsuranceButton.IsNotNULL() && m_AutoInsuranceButton.Toggled)
        {
            result |= BlackjackDeferedAction.INSURANCE;
        }
        return result;
    }

    #endregion
}
