/*
 * Builds the SD poker table screen on top of the shared GUIPokerScreen. It adds a separate
 * screen-buttons component and a chat button and hint button at the two ends of the bottom bar.
 * Create runs the base layout first, so RectInLCS and Table are set before the buttons are
 * positioned. OnCombinationUpdated runs last, once CreateButtons has had the chance to create the
 * highlight label. Tutorial tables get neither the chat button nor the hint button.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIPokerScreenSD : GUIPokerScreen
{
    private GUIPokerScreenButtonsSD m_ScreenButtons;

    /// <summary>
    /// Returns null until the screen-buttons component exists, or after it has been destroyed.
    /// </summary>
    public override UINode CollectionButton { get { return m_ScreenButtons.IsNULL() ? null : m_ScreenButtons.GetCollectionsButton(); } }

    protected override void Create(Rect _Rect, PokerBase _Table, bool _CreateControls)
    {
        Create(_Rect, _Table);
        m_ScreenButtons = GUIPokerScreenButtonsSD.Instantiate(this, _Table, TakeScreenshot, _CreateControls);
        CreateButtons(_CreateControls);
        OnCombinationUpdated();
    }
  
    public override void CreateCardCombinationsPanel()
    {
        // Opens the combinations dialog in a fixed rect. When the remote flag is on, it also logs
        // the click.
        UIDialogPokerCardCombinations.Instantiate(Table, new Rect(12.0f, 9.0f, 322.0f, 597.0f));

        if (RemoteConfig.LogPokerTableButton)
        {
            StatisticManager.LogUIButtonClick("table_button_combination");
        }
    }
    
    #region Handlers
    private void CreateButtons(bool _CreateControls)
    {
        // The background style's padding is removed from each button rect, so the icons sit inside
        // the bar's border.
        RectOffset panelPaddings = UIRender.GetStyle("poker_panel_bg").Padding;

        if (_CreateControls && !IsTutorial())
        {
            // Chat sits at the right end of the bottom bar, with a width of LEFT_OFFSET + 4 and an
            // end inset of ELEMENTS_OFFSET - 4. It is created only when controls are requested.
            Rect chatRect = new Rect(RectInLCS.width - (GUIPokerControlBarSD.LEFT_OFFSET + 4.0f) - (GUIPokerControlBarSD.ELEMENTS_OFFSET - 4), RectInLCS.height - GUIPokerControlBarSD.PANEL_HEIGHT, GUIPokerControlBarSD.LEFT_OFFSET + 4.0f, GUIPokerControlBarSD.PANEL_HEIGHT);
            chatRect = panelPaddings.Remove(chatRect);

            ChatButton = GUIPokerScreenButton.Create(this, "chat_root", chatRect,
            () =>
            {
                Table.ShowChat(null);

                if (RemoteConfig.LogPokerTableButton)
                {
                    StatisticManager.LogUIButtonClick("table_button_chat");
                }
            }, UIRender.GetStyle("poker_chat_icon"));
        }

        if (!IsTutorial())
        {
            Rect hintRect = new Rect(GUIPokerControlBarSD.ELEMENTS_OFFSET - 4, RectInLCS.height - GUIPokerControlBarSD.PANEL_HEIGHT, GUIPokerControlBarSD.RIGHT_OFFSET + 4.0f, GUIPokerControlBarSD.PANEL_HEIGHT);
            // Non-replay tables use the screen button type. Replays get a plain UIButton with the
            // same icon and handler.
            if (!Table.Replay)
            {
                GUIPokerScreenButton.Create(this, "hint_root", panelPaddings.Remove(hintRect), CreateCardCombinationsPanel, UIRender.GetStyle("poker_hints_icon"));
            }
            else
            {
                UIButton.Create(this, "hint_root_replay", panelPaddings.Remove(hintRect), string.Empty, UIRender.GetStyle("poker_hints_icon"), CreateCardCombinationsPanel);
            }

            // The highlight label uses the unpadded hint rect so it covers the whole slot. It
            // ignores events so taps still reach the hint button.
            m_HighlightLabel = UILabel.Create(this, "side_button_combination_h", hintRect, string.Empty, UIRender.GetStyle("poker_button_highlighted"));
            m_HighlightLabel.IgnoreEvents = true;
        }
    }

    private bool IsTutorial() 
    {
        return Table.IsTutorial;
    }

    #endregion
}
