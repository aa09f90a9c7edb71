/*
 * Builds the SD replay control bar as a full-width strip along the bottom of the given rect. The
 * strip is split into one wide list column and five equal control columns, with a thin separator
 * before each control column. Create sets the strip size through the base Create, then assigns the
 * list, prev, play, pause, stop, next and close nodes. Each node gets an icon and a text label,
 * and CreateButtons is called last.
 */
using UnityEngine;

public class GUIPokerScreenPanelReplaySD : GUIPokerScreenPanelReplay
{
    private UIStyle m_BackgroundStyle;
    private UIStyle m_FrameStyle;

    /// <summary>
    /// Returns the panel area inset by GUIPokerControlBarSD.ELEMENTS_OFFSET on the left and right,
    /// at full height.
    /// </summary>
    public Rect PanelRect 
    { 
        get 
        { 
            return new Rect(GUIPokerControlBarSD.ELEMENTS_OFFSET, 0.0f, RectInLCS.width - 2 * GUIPokerControlBarSD.ELEMENTS_OFFSET, RectInLCS.height); 
        } 
    }

    public override void Create(Rect _Rect, PokerReplay _Table)
    {
        // The incoming x and y are discarded. The strip always starts at x 0 and sits flush with
        // the bottom of the incoming rect, at height GUIPokerControlBarSD.PANEL_HEIGHT.
        _Rect = new Rect(0.0f, _Rect.height - GUIPokerControlBarSD.PANEL_HEIGHT, _Rect.width, GUIPokerControlBarSD.PANEL_HEIGHT);
        base.Create(_Rect, _Table);

        UIImage.Create(this, "panel_replay_bg", RectInLCS, UIRender.GetStyle("poker_panel_replay_bg"));

        float[] offsets = new float[6];
        offsets[0] = 194.0f;

        // Columns begin 65 units in from the left. That leftover offset is then reused as the
        // running x position in the layout loop below.
        float offset = 65.0f;
        // The five control columns share equally what remains after the 65 offset and the 194-wide
        // list column. At width 1024 each one is (1024 - 194 - 65) / 5 = 153.
        for (int i = 1; i < offsets.Length; ++i)
        {
            offsets[i] = (RectInLCS.width - offsets[0] - offset) / (offsets.Length - 1);
        }

        Rect[] rects = new Rect[offsets.Length];
        for (int i = 0; i < rects.Length; ++i)
        {
            rects[i] = new Rect(offset, 0.0f, offsets[i], RectInLCS.height);
            offset += rects[i].width;
            // A separator goes on the left edge of every column except the first. Each is 1 unit
            // wide and inset 10 units at the top and bottom.
            if (i > 0)
            {
                Rect separatorRect = rects[i];
                separatorRect.width = 1.0f;
                const float separatorOffset = 10.0f;
                separatorRect.y += separatorOffset;
                separatorRect.height -= separatorOffset * 2;
                UIImage.Create(this, "separator_" + i, separatorRect, UIRender.GetStyle("poker_panel_replay_separator"));
            }
        }        
       
        ListNode = UINode.Create(this, "list_node", rects[0]);
        PrevNode = UINode.Create(this, "prev_node", rects[1]);
        PlayNode = UINode.Create(this, "play_node", rects[2]);
        // Play and pause share the third column. This gives seven nodes for six columns.
        PauseNode = UINode.Create(this, "pause_node", rects[2]);
        StopNode = UINode.Create(this, "stop_node", rects[3]);
        NextNode = UINode.Create(this, "next_node", rects[4]);
        CloseNode = UINode.Create(this, "close_node", rects[5]);

        ButtonConfig[] configs = 
        {
            new ButtonConfig{ Style = UIRender.GetStyle("poker_panel_replay_icon"), Text = Table.Player.Replay.TableBlindString, Node = ListNode },
            new ButtonConfig{ Style = UIRender.GetStyle("poker_panel_replay_prev"), Text = Language.Get("GAME_REPLAY_PREV"), Node = PrevNode },
            new ButtonConfig{ Style = UIRender.GetStyle("poker_panel_replay_play"), Text = Language.Get("GAME_REPLAY_PLAY"), Node = PlayNode },
            new ButtonConfig{ Style = UIRender.GetStyle("poker_panel_replay_pause"), Text = Language.Get("GAME_REPLAY_PAUSE"), Node = PauseNode },
            new ButtonConfig{ Style = UIRender.GetStyle("poker_panel_replay_stop"), Text = Language.Get("GAME_REPLAY_STOP"), Node = StopNode },
            new ButtonConfig{ Style = UIRender.GetStyle("poker_panel_replay_next"), Text = Language.Get("GAME_REPLAY_NEXT"), Node = NextNode },
            new ButtonConfig{ Style = UIRender.GetStyle("poker_panel_replay_close"), Text = Language.Get("GAME_REPLAY_CLOSE"), Node = CloseNode },
        };

        foreach (ButtonConfig config in configs)
        {
            UIImage.Create(config.Node, "icon", config.Node.RectInLCS, config.Style);
            UIText.Create(config.Node, "text", config.Node.RectInLCS, config.Text, UIRender.GetStyle("poker_panel_replay_label"));
        }

        CreateButtons();
    }
}
