/*
 * Poker lobby buy-in wheel that lays out one selectable view per table difficulty or per category,
 * depending on the selection type fixed at creation. CreateLabels builds the views side by side
 * inside the draggable strip and centres the first one. When dragging settles, OnMoveFinished
 * finds the centred child and passes the chosen difficulty or category to the lobby controller.
 * UpdateDifficulty and UpdateCategory, the table-filter entry points, recentre the strip on the
 * matching view. SelectTable writes the buy-in or an unavailable notice into the table info label.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[AddComponentMenu("Scripts/Client/UI/Garbetia/UIPokerBuyInWheel")]
public class UIPokerBuyInWheel : UIBuyInWheelLobby, IUIPokerTableFilter
{
    private GameID m_GameID;
    private PokerDeskSelectionType m_DeskSelectionType;
    public static UIPokerBuyInWheel Create(UINode _Group, string _ID, Rect _Rect, UILobbyControllerGarbetia _Controller, PokerDeskSelectionType _SelectionType, bool _IsHD, GameID _GameID)
    {
        UIPokerBuyInWheel uIPokerBuyInWheel = UITools.CreateObject<UIPokerBuyInWheel>(_Group, _ID);
        uIPokerBuyInWheel.Create(_Rect, _Controller, _SelectionType, _IsHD, _GameID);
        return uIPokerBuyInWheel;
    }
    private PokerSettings Settings
    {
        get
        {
            return GameSettings.Get<PokerSettings>(this.m_GameID);
        }
    }
    protected override Categories Categories
    {
        get
        {
            return DeskCategoriesGroup.GetCategories(this.m_GameID);
        }
    }
    private void Create(Rect _Rect, UILobbyControllerGarbetia _Controller, PokerDeskSelectionType _SelectionType, bool _IsHD, GameID _GameID)
    {
        this.m_GameID = _GameID;
        this.m_DeskSelectionType = _SelectionType;
        // These are set before base.Create so that overrides which read them, such as CreateLabels
        // and Categories, see the right values from the start.
        base.Create(_Rect, _Controller, _IsHD);
    }
    public override void SelectTable(TableInfo _Table, bool _Immediate)
    {
        // Only difficulty and category modes with a table info label and a poker table update the
        // text; anything else leaves the label unchanged.
        if ((this.m_DeskSelectionType == PokerDeskSelectionType.Difficulty || this.m_DeskSelectionType == PokerDeskSelectionType.Category) && this.m_TableInfo.IsNotNULL() && _Table is PokerTableInfo)
        {
            // For pro tables the text is wrapped in colour markup: {1} is filled by the fixed
            // colour string and {0} by the buy-in or the unavailable notice.
            string text = _Table.IsPro ? "<font color=\"{1}\">{0}</color>" : "{0}";
            if (_Table.Available)
            {
                this.m_TableInfo.Text = Language.Format("LOBBY_POKER_BUYIN", new object[]
                {
                    text.StringFormat(new object[]
                    {
                        _Table.Buyin,
                        "#FFBE00FF"
                    })
                });
                return;
            }
            this.m_TableInfo.Text = text.StringFormat(new object[]
            {
                Language.Get("LOBBY_TABLE_IS_NOT_AVAILABLE", false, null),
                "#FFBE00FF"
            });
        }
    }
    protected override void CreateLabels()
    {
        if (this.m_DeskSelectionType == PokerDeskSelectionType.Difficulty)
        {
            // Each view is 129 wide and the next one starts where the last ends, e.g. views at x
            // 0, 129 and 258 when each keeps that width. Views follow Enum.GetValues order, so
            // child index i stands for the difficulty at that position.
            float viewX = 0f;
            PokerTableDifficulty[] difficulties = (PokerTableDifficulty[])Enum.GetValues(typeof(PokerTableDifficulty));
            for (int i = 0; i < difficulties.Length; i++)
            {
                PokerTableDifficulty pokerTableDifficulty = difficulties[i];
                UIPokerBuyinViewDifficulty uIPokerBuyinViewDifficulty = UIPokerBuyinViewDifficulty.Create(this.Draggable.Movable, "difficulty", new Rect(viewX, 0f, 129f, this.Draggable.RectInLCS.height), this, pokerTableDifficulty, this.m_IsHD);
                viewX += uIPokerBuyinViewDifficulty.RectInLCS.width;
            }
        }
        else if (this.m_DeskSelectionType == PokerDeskSelectionType.Category)
        {
            float viewX = 0f;
            foreach (PokerCategory current in this.Categories.GetCategories())
            {
                UIBuyinViewInserts uIBuyinViewInserts = UIBuyinViewInserts.Create(this.Draggable.Movable, "insert", new Rect(viewX, 0f, 129f, this.Draggable.RectInLCS.height), this, current, this.m_IsHD);
                viewX += uIBuyinViewInserts.RectInLCS.width;
            }
        }
        // Centring the first child gives an initial selection; with no views the strip is left as
        // it is.
        List<UINode> childs = this.Draggable.Movable.GetChilds();
        if (childs.Count > 0)
        {
            this.Draggable.Recenter(childs[0], true);
        }
    }
    protected override void OnMoveFinished(bool _Instant)
    {
        base.OnMoveFinished(_Instant);
        UILobbyControllerGarbetia uILobbyControllerGarbetia = base.Controller as UILobbyControllerGarbetia;
        UINode target = this.Draggable.Target;
        List<UINode> childs = this.Draggable.Movable.GetChilds();
        if (target.IsNotNULL<UINode>())
        {
            // Finds the index of the centred child; in difficulty mode that index is cast straight
            // to a difficulty.
            for (int i = 0; i < childs.Count; i++)
            {
                if (target.IsEqual(childs[i]))
                {
                    if (this.m_DeskSelectionType == PokerDeskSelectionType.Category)
                    {
                        // The info text is cleared only when the newly centred category differs
                        // from the current one, so settling again on the same view keeps the shown
                        // buy-in.
                        if (this.m_TableInfo.IsNotNULL() && this.Categories.Current.ID != ((UIBuyinViewInserts)target).Category.ID)
                        {
                            this.m_TableInfo.Text = string.Empty;
                        }
                        if (uILobbyControllerGarbetia != null)
                        {
                            uILobbyControllerGarbetia.UpdateCategory(((UIBuyinViewInserts)target).Category.ID, false);
                        }
                    }
                    else if (this.m_DeskSelectionType == PokerDeskSelectionType.Difficulty)
                    {
                        // The same rule applies to difficulty: the text is kept when index i
                        // equals the current settings' difficulty.
                        if (this.m_TableInfo.IsNotNULL() && (int)this.Settings.TableDifficulty != i)
                        {
                            this.m_TableInfo.Text = string.Empty;
                        }
                        if (uILobbyControllerGarbetia != null)
                        {
                            uILobbyControllerGarbetia.UpdateDifficulty((PokerTableDifficulty)i, false);
                        }
                    }
                    break;
                }
            }
        }
    }
    public void UpdateEmptyFlag(bool _Value)
    {
    }
    public void UpdateDifficulty(PokerTableDifficulty _Difficulty, bool _Instant)
    {
        if (this.m_DeskSelectionType == PokerDeskSelectionType.Difficulty && this.Draggable.IsNotNULL())
        {
            List<UINode> childs = this.Draggable.Movable.GetChilds();
            // Indexes children by the difficulty's underlying value, relying on the creation order
            // from CreateLabels. A value outside 0 to the child count minus one throws
            // ArgumentOutOfRangeException.
            this.Draggable.Recenter(childs[(int)_Difficulty], _Instant);
        }
    }
    public void UpdateCategory(string _CategoryID, bool _Instant)
    {
        if (this.m_DeskSelectionType == PokerDeskSelectionType.Category && this.Draggable.IsNotNULL())
        {
            UIBuyinViewInserts uIBuyinViewInserts = null;
            // Picks the last child whose category ID matches, or the first child when none
            // matches, so an unknown ID recentres on the first view. With no children, nothing
            // moves.
            foreach (UIBuyinViewInserts current in this.Draggable.Movable.GetChilds())
            {
                if (uIBuyinViewInserts == null || current.Category.ID == _CategoryID)
                {
                    uIBuyinViewInserts = current;
                }
            }
            if (uIBuyinViewInserts != null)
            {
                this.Draggable.Recenter(uIBuyinViewInserts, _Instant);
            }
        }
    }
}
