/*
 * Builds the HD replay control bar: a fixed-size panel centred along the bottom of the given rect,
 * with the hand list and transport controls on the left and two square buttons stacked on the
 * right. Create first moves and resizes the incoming rect, then calls the base Create, which sets
 * RectInLCS, and lays everything out from that size. The list, prev, play, pause, stop and next
 * nodes are assigned to inherited fields before CreateButtons runs. Each node gets an icon image
 * and a text label drawn over its full rect.
 */
using UnityEngine;

public class GUIPokerScreenPanelReplayHD : GUIPokerScreenPanelReplay 
{
    private const float PANEL_WIDTH = 506.0f;
    private const float PANEL_HEIGHT = 100.0f;
    private const float BOTTOM_PADDING = 11.0f;
    private const float BUTTON_MARGIN = 2.0f;

    /// <summary>
    /// Splits the panel height into two equal squares with a gap between them: (100 - 2) / 2 = 49.
    /// It reads RectInLCS, so it only gives this value after base.Create has set the panel size.
    /// </summary>
    private float ButtonSize { get { return (RectInLCS.height - BUTTON_MARGIN) / 2; } }

    public override void Create(Rect _Rect, PokerReplay _Table)
    {
        // The x position is half the camera width minus half of PANEL_WIDTH (253 = 506 / 2). The
        // new y keeps the panel's bottom edge BOTTOM_PADDING above the bottom of the incoming
        // rect, for example y 0 and height 768 give 768 - 100 - 11 = 657.
        _Rect.x = UICamera.width / 2 - 253.0f;
        _Rect.width = PANEL_WIDTH;
        _Rect.y += _Rect.height - PANEL_HEIGHT - BOTTOM_PADDING;
        _Rect.height = PANEL_HEIGHT;

        base.Create(_Rect, _Table);

        // The background leaves room on the right for the square buttons and two margins: 506 - 49
        // - 4 = 453 wide.
        Rect panelRect = new Rect(0.0f, 0.0f, RectInLCS.width - ButtonSize - BUTTON_MARGIN * 2, RectInLCS.height);
        UIImage panelImage = UIImage.Create(this, "panel", panelRect, UIRender.GetStyle("game_char_background_hd"));

        Rect listNodeRect = panelImage.RectInLCS;
        listNodeRect.height /= 2;
        // The list node is a child of the background image and covers its top half.
        ListNode = UINode.Create(panelImage, "list_node", listNodeRect);

        Rect[] rects = new Rect[4];
        float offset = 0;
        // Splits the bottom half of the background into four equal columns of 453 / 4 = 113.25
        // each, starting at y = 50.
        for (int i = 0; i < rects.Length; ++i)
        {
            rects[i] = new Rect(offset, panelImage.RectInLCS.height / 2, panelImage.RectInLCS.width / rects.Length, panelImage.RectInLCS.height / 2);
            offset += rects[i].width;
        }

        PrevNode = UINode.Create(this, "prev_node", rects[0]);
        PlayNode = UINode.Create(this, "play_node", rects[1]);
        // Play and pause share the same column, so both nodes occupy one slot.
        PauseNode = UINode.Create(this, "pause_node", rects[1]);
        StopNode = UINode.Create(this, "stop_node", rects[2]);
        NextNode = UINode.Create(this, "next_node", rects[3]);

        ButtonConfig[] configs =
        {
            new ButtonConfig{ Style = UIRender.GetStyle("poker_panel_replay_icon_hd"), Text = Table.Player.Replay.TableBlindString, Node = ListNode },
            new ButtonConfig{ Style = UIRender.GetStyle("poker_panel_replay_prev_hd"), Text = Language.Get("GAME_REPLAY_PREV"), Node = PrevNode },
            new ButtonConfig{ Style = UIRender.GetStyle("poker_panel_replay_play_hd"), Text = Language.Get("GAME_REPLAY_PLAY"), Node = PlayNode },
            new ButtonConfig{ Style = UIRender.GetStyle("poker_panel_replay_pause_hd"), Text = Language.Get("GAME_REPLAY_PAUSE"), Node = PauseNode },
            new ButtonConfig{ Style = UIRender.GetStyle("poker_panel_replay_stop_hd"), Text = Language.Get("GAME_REPLAY_STOP"), Node = StopNode },
            new ButtonConfig{ Style = UIRender.GetStyle("poker_panel_replay_next_hd"), Text = Language.Get("GAME_REPLAY_NEXT"), Node = NextNode },
        };

        foreach (ButtonConfig config in configs)
        {
            UIImage.Create(config.Node, "icon", config.Node.RectInLCS, config.Style);
            UIText.Create(config.Node, "text", config.Node.RectInLCS, config.Text, UIRender.GetStyle("poker_panel_replay_label_hd"));
        }

        CreateButtons();

        // Both squares sit at x = 506 - 49 = 457. The combination square spans y 0 to 49, and the
        // screenshot square starts at 49 + 2 = 51.
        Rect combinationPanelRect = new Rect(RectInLCS.width - ButtonSize, 0.0f, ButtonSize, ButtonSize);
        Rect screenshotPanelRect = new Rect(RectInLCS.width - ButtonSize, ButtonSize + BUTTON_MARGIN, ButtonSize, ButtonSize);

        UIImage.Create(this, "panel_combination", combinationPanelRect, UIRender.GetStyle("game_char_background_hd"));
        UIImage.Create(this, "panel_screenshot", screenshotPanelRect, UIRender.GetStyle("game_char_background_hd"));

        UIButton.Create(this, "button_combination", combinationPanelRect, string.Empty, true, null,
            () =>
            {
                Print.Log("Combination");
                // RectOffset.Remove shrinks the rect by 8 left, 8 right, 6 top and 10 bottom,
                // which gives (25, height - 630, 262, 504).
                Rect dialogRect = new RectOffset(8, 8, 6, 10).Remove(new Rect(17.0f, UICamera.height - 636.0f, 278.0f, 520.0f));
                UIDialogPokerCardCombinations.Instantiate(Table, dialogRect);
            });

        UIImage imageCombination = UIImage.Create(this, "combinations_icon", combinationPanelRect, UIRender.GetStyle("poker_hints_icon_hd"));
        // The icon lies over the button with the same rect and ignores events, so clicks on it go
        // to the button underneath.
        imageCombination.IgnoreEvents = true;

        // The variable is declared first so the click lambda can capture it and read the button's
        // world rect when it is clicked.
        UIButton screenshotButton = null;
        // The button is enabled only when UIScreenshot.IsSupport is true. When it is false, the
        // icon below is drawn at half alpha.
        screenshotButton = UIButton.Create(this, "button_screenshot", screenshotPanelRect, string.Empty, UIScreenshot.IsSupport, null,
            () =>
            {
                ScreenshotManager.Instance.TakeNodeScreenshot(Table, screenshotButton.RectInWCS.center);
            });
        UIImage screenshotImage = UIImage.Create(this, "screenshot_icon", screenshotPanelRect, UIRender.GetStyle("game_screenshot_icon_hd"));
        screenshotImage.IgnoreEvents = true;
        if (!UIScreenshot.IsSupport)
        {
            screenshotImage.Color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
        }
    }
}
