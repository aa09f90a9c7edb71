/*
 * Shows the replays held by a ReplayRecorder as a draggable four-column table of time, cards,
 * winners and game amount. Create lays out the title, a column header and a clipped list,
 * subscribes UpdateList to the recorder's list changes and fills the list once; DoDestroy removes
 * that subscription. Each row is a full-width invisible button that closes the list and opens the
 * chosen replay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIReplayList : UINode
{
    private const float TITLE_HEIGHT = 53;
    private const float TITLE_BOTTOM_MARGIN = 10;
    private const float COLUMN_TITLE_HEIGHT = 53;
    private const float ITEM_SIZE = 50;
    private const float ITEM_MARGIN = 6;

    private ReplayRecorder m_Recorder;
    private UIDraggable m_List;
    private Action m_Close;
    private GameID m_GameID;

    public UIReplayList() { }
    public static UIReplayList Create(UINode _Group, string _ID, Rect _Rect, ReplayRecorder _Recorder, Action _Close, GameID _GameID)
    {
        UIReplayList ret = UITools.CreateObject<UIReplayList>(_Group, _ID);
        ret.Create(_Rect, _Recorder, _Close, _GameID);
        return ret;
    }

    /// <summary>
    /// Row pitch in unscaled units; row i is placed at i times this value.
    /// </summary>
    private float ItemHeight { get { return 62; } }

    public void Create(Rect _Rect, ReplayRecorder _Recorder, Action _Close, GameID _GameID)
    {
        base.Create(_Rect);
        m_GameID = _GameID;

        m_Close = _Close;
        m_Recorder = _Recorder;
        m_Recorder.OnListChanged += UpdateList;

        UIText.Create(this, "title", new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, TITLE_HEIGHT), Language.Get("REPLAY_LIST_TITLE"), UIRender.GetStyle("dialog_replay_list_title"), false);
        // The table area starts below the title and its margin and leaves 40 units free at the
        // bottom.
        Rect parentRect = Rect.MinMaxRect(RectInLCS.xMin, RectInLCS.yMin + TITLE_HEIGHT + TITLE_BOTTOM_MARGIN, RectInLCS.xMax, RectInLCS.yMax - 40);
        UIStyle menuInnerFrame = UIRender.GetStyle("menu_inner_frame");
        Rect parentRectWithPadding = menuInnerFrame.Padding.Remove(parentRect);

        // create background for column title
        UIImage titleBackground = UIImage.Create(this, "column_title_background", new Rect(parentRectWithPadding.x, parentRectWithPadding.y, parentRectWithPadding.width, COLUMN_TITLE_HEIGHT), UIRender.GetStyle("blank_image"), false);
        // Half-transparent white band behind the column titles.
        titleBackground.Color = new Color(1, 1, 1, 0.5f);

        // create column titles
        string[] columnTitles = new string[]{Language.Get("REPLAY_LIST_COLUMN_HAND"), Language.Get("REPLAY_LIST_COLUMN_CARDS"), Language.Get("REPLAY_LIST_COLUMN_WINNER"), Language.Get("REPLAY_LIST_COLUMN_BANK")};
        float currentX = 0;
        // Each title starts where the previous one ended, using the width the created text
        // actually received.
        for (int i = 0; i < columnTitles.Length; ++i)
        {
            currentX += UIText.Create(this, "column_title_" + i, new Rect(parentRectWithPadding.x + currentX, parentRectWithPadding.y, parentRectWithPadding.width * ColumnWidthPercent(i), COLUMN_TITLE_HEIGHT), columnTitles[i], UIRender.GetStyle("dialog_replay_list_column_title"), false).Rect.width;
        }

        m_List = UIDraggable.Create(this, "list", Rect.MinMaxRect(parentRectWithPadding.xMin, parentRectWithPadding.yMin + COLUMN_TITLE_HEIGHT, parentRectWithPadding.xMax, parentRectWithPadding.yMax), new Vector2(0, 1), UIDraggable.DraggableBehavior.None);
        // Clipping hides rows that are dragged outside the list area.
        m_List.EnableAttribute(UIAttributeClipping.ID, true);

        UIFrame.Create(this, "frame", parentRect, menuInnerFrame);

        UpdateList();
    }

    protected override void DoDestroy()
    {
        // Unsubscribing before base teardown stops the recorder from calling UpdateList on this
        // node.
        m_Recorder.OnListChanged -= UpdateList;
        base.DoDestroy();
    }

    /// <summary>
    /// Fractions of the table width: the cards column gets 1/3 and the other three 2/9 each, which
    /// adds up to the full width.
    /// </summary>
    private float ColumnWidthPercent(int _ColumnIndex)
    {
        if (_ColumnIndex == 1)
        {
            return 1 / (float)3;
        }
        return 2 / (float)9;
    }

    private void UpdateList()
    {
        if (ExtensionUINode.IsNULL(m_List))
        {
            Print.LogError("m_List is null!");
            return;
        }
        // Every change rebuilds all rows from scratch.
        m_List.Movable.RemoveAllNodes();

        // Starting with true shades the first row and every second row after it.
        bool odd = true;
        int i = 0;
        foreach (Replay replay in m_Recorder.ReplayList)
        {
            UINode row = UINode.Create(m_List.Movable, "replay_" + i, new Rect(m_List.RectInLCS.x, m_List.RectInLCS.y + i * ItemHeight, m_List.RectInLCS.width, ItemHeight), false);
            if (odd)
            {
                UIImage odd_background = UIImage.Create(row, "odd_background", row.RectInLCS, UIRender.GetStyle("blank_image"), false);
                odd_background.Color = new Color(1, 1, 1, 0.25f);
            }
            {
                // Replays without a game end event get no columns and no button.
                if (replay.GameEndEvent == null)
                {
                    continue;
                }

                // sort winners
                List<PokerWinner> winners = new List<PokerWinner>(replay.GameEndEvent.Winners);
                winners.Sort((_A, _B) => _A.Place.CompareTo(_B.Place));

                // create cards set string
                String cards = string.Empty;
                // The hole cards come first, then the board from the furthest stage recorded:
                // river, else turn, else flop, else the state's cards.
                if (replay.CardsReadyPrivateEvent != null)
                {
                    cards += Utility.GetPokerCardLocalizedName(replay.CardsReadyPrivateEvent.Cards) + " ";
                }
                if (replay.RiverEvent != null)
                {
                    cards += Utility.GetPokerCardLocalizedName(replay.RiverEvent.Cards);
                }
                else if (replay.TurnEvent != null)
                {
                    cards += Utility.GetPokerCardLocalizedName(replay.TurnEvent.Cards);
                }
                else if (replay.FlopEvent != null)
                {
                    cards += Utility.GetPokerCardLocalizedName(replay.FlopEvent.Cards);
                }
                else if (replay.State != null)
                {
                    cards += Utility.GetPokerCardLocalizedName(replay.State.Cards);
                }

                // The time is the end event's timestamp in local time as hours and minutes;
                // winners are listed in ascending Place order.
                string[] values = new string[]{replay.GameEndEvent.Timestamp.ToLocalTime().ToString("H:mm"), cards, string.Join(", ", winners.Select(w => w.Nick).ToArray()), replay.GameEndEvent.GameAmount.ToString()};
                float cx = 0;
                for (int j = 0; j < values.Length; ++j)
                {
                    // Cell widths use the same fractions as the header, so each value lines up
                    // under its title.
                    cx += UIText.Create(row, "column_content_" + j, new Rect(row.RectInLCS.x + cx, row.RectInLCS.y, row.RectInLCS.width * ColumnWidthPercent(j), row.RectInLCS.height), values[j], UIRender.GetStyle("dialog_replay_list_column_content"), false).Rect.width;
                }

                // The copy gives each button's closure its own replay instead of relying on how
                // the loop variable is scoped.
                Replay _replay = replay;
                UIButton.Create(row, "button_" + i, row.RectInLCS, string.Empty, UIStyle.none, () =>
                    {
                        // The list closes before the replay is instantiated.
                        m_Close();
                        PokerReplay.Instantiate(m_GameID, _replay, m_Recorder, true);
                    }, null);
            }
            odd = !odd;
            ++i;
        }
        // Resizes the movable content to enclose the rows, so the drag range matches the list
        // length.
        m_List.Movable.ApplyBoundChildRectToSelf();
    }
}

class UIReplayListReplayView : UINode
{
}
