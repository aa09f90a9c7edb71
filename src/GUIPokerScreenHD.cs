/*
 * The HD poker table screen, which builds the block, layout, screenshot and combinations icon
 * buttons plus the chat when controls are requested. Each one is placed at the rect the screen
 * animator gives for its type in the current mode. It is then stored back in
 * ScreenAnimator.Buttons under that type, and a misc-buttons switch on the table can disable the
 * four icon buttons together.
 */
using UnityEngine;

public class GUIPokerScreenHD : GUIPokerScreen
{
    #region Variables

    private UIChat m_Chat;
    #endregion

    #region Properties

    public override UINode CollectionButton
    {
        get
        {
            return MenuBarHD.Instance.PopupButtons.GetButtonByType(ServerEventType.Collections);
        }
    }

    #endregion
    #region Overrides

    /// <summary>
    /// Static content is built first, and the button block runs only when _CreateControls is set.
    /// </summary>
    protected override void Create(Rect _Rect, PokerBase _Table, bool _CreateControls)
    {
        // Static
        Create(_Rect, _Table);

        // Buttons
        if (_CreateControls)
        {
            GUIPokerScreenButton blockButton = GUIPokerScreenButton.Create(this, "block", Table.ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.Block).Value, delegate
            {
                ShowBlockDialog();
                if (RemoteConfig.LogPokerTableButton)
                    StatisticManager.LogUIButtonClick("table_button_block");
            }, UIRender.GetStyle("poker_block_icon_hd"));
            Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.Block] = blockButton;

            GUIPokerScreenButton layoutButton = GUIPokerScreenButton.Create(this, "layout", Table.ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.Layout).Value, delegate
            {
                // Each press moves to the next layout in a cycle: DownCenter, DownRight, Right,
                // Left, then back to DownCenter. Any other mode is logged as an error and left
                // unchanged.
                switch (Table.ScreenMode)
                {
                    case PokerBase.ScreenModeType.DownCenter: Table.SetScreenMode(PokerBase.ScreenModeType.DownRight, true); break;
                    case PokerBase.ScreenModeType.DownRight: Table.SetScreenMode(PokerBase.ScreenModeType.Right, true); break;
                    case PokerBase.ScreenModeType.Right: Table.SetScreenMode(PokerBase.ScreenModeType.Left, true); break;
                    case PokerBase.ScreenModeType.Left: Table.SetScreenMode(PokerBase.ScreenModeType.DownCenter, true); break;
                    default: Print.LogError("Unexpected screen mode: " + Table.ScreenMode); break;
                }
            }, UIRender.GetStyle("poker_layout_icon_hd"));
            Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.Layout] = layoutButton;

            // The variable is declared before assignment so the click delegate can read the
            // button's own world-space center.
            GUIPokerScreenButton screenshotButton = null;
            screenshotButton = GUIPokerScreenButton.Create(this, "screenshot", Table.ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.Screenshot).Value, delegate
            {
                TakeScreenshot(screenshotButton.RectInWCS.center);
                if (RemoteConfig.LogPokerTableButton)
                    StatisticManager.LogUIButtonClick("table_button_screenshot");
            }, UIRender.GetStyle("game_screenshot_icon_hd"));
            // Without screenshot support, the button stays visible but is dimmed and ignores
            // clicks.
            if (!UIScreenshot.IsSupport)
                screenshotButton.CurrentType = GUIPokerScreenButton.ButtonType.Icon | GUIPokerScreenButton.ButtonType.Disabled;
            Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.Screenshot] = screenshotButton;

            GUIPokerScreenButton combinationsButton = GUIPokerScreenButton.Create(this, "combinations", Table.ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.Combination).Value, CreateCardCombinationsPanel, UIRender.GetStyle("poker_hints_icon_hd"));
            Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.Combination] = combinationsButton;

            // Highlight label
            UIStyle style = UIRender.GetStyle("poker_panel_frame_hd");
            // The highlight sits inside the frame padding of the combinations button and ignores
            // events, so presses still reach the button under it.
            m_HighlightLabel = UILabel.Create(combinationsButton, "side_button_combination_h", style.AddPaddingToRect(combinationsButton.RectInLCS, UIStyleStateType.Normal), string.Empty, UIRender.GetStyle("poker_button_highlighted_hd"));
            m_HighlightLabel.IgnoreEvents = true;

            // The chat gets a callback that reports keyboard height and editing state to the
            // table, and an enabled check that fails while multiview is locked.
            m_Chat = UIChat.Create(this, "chat", Table.ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.Chat).Value, Table, 0, 
                                        _KbRect =>
            {
                Table.OnKeyboardRectChanged(_KbRect.height, m_Chat.TextField.IsEditing);
            }, () => !MultiviewManager.Instance.Locked /* Disable chat in multiview mode */, 
                        (_TextSent, _Text) =>
            {
                    // Sent text is forwarded only while the screen still has a table.
                    if (this.Table.IsNotNULL())
                    {
                        this.Table.SendMessageToChat(_Text);
                    }
            }, false, false);
            // Typing is blocked when there is no table, session or session table, or when the
            // table ID is 0.
            m_Chat.TextField.TextField.IgnoreEvents = (Table.IsNULL() || (Table.Session == null) || (Table.Session.Table == null) || (Table.Session.Table.ID == 0));
            ChatButton = m_Chat;
            Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.Chat] = ChatButton;

            // Tables that disable misc buttons get all four icon buttons in the dimmed,
            // click-ignoring state, and the chat is left unchanged.
            if (!_Table.EnableMiscButtons)
            {
                GUIPokerScreenButton.ButtonType disabledType = GUIPokerScreenButton.ButtonType.Icon | GUIPokerScreenButton.ButtonType.Disabled;
                blockButton.CurrentType = screenshotButton.CurrentType = layoutButton.CurrentType = combinationsButton.CurrentType = disabledType;
            }

            OnCombinationUpdated();
        }
    }

    public override void CreateCardCombinationsPanel()
    {

        Rect? rect = Table.ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.CombinationPanel);
        // The dialog is fitted inside the panel rect, with 8 units removed from the right, 6 from
        // the top and 10 from the bottom, so (100,50,300,200) becomes (100,56,292,184).
        if (rect != null)
            UIDialogPokerCardCombinations.Instantiate(Table, new RectOffset(0, 8, 6, 10).Remove(rect.Value));
        else
            Print.LogError("There is no rect for combination panel!");

        // The click is logged whether or not a rect was found.
        if (RemoteConfig.LogPokerTableButton)
            StatisticManager.LogUIButtonClick("table_button_combination");
    }
    #endregion

    public void OpenChat(string _Text)
    {
        // The chat exists only when the screen was created with controls, and otherwise this call
        // does nothing.
        if (m_Chat.IsNotNULL())
        {
            m_Chat.SetText(_Text);
            m_Chat.BeginChating();
        }
    }
}
