using System;
using UnityEngine;

/// <summary>
/// One row of a table list of the games whose tables show their stakes, players and friends
/// (blackjack, baccarat, three-card and SB poker, and the friends' tables of any game).
/// </summary>
public class UISimpleTableGridRow : UIBaseTableGridRow
{
    public static UISimpleTableGridRow Create(UINode _Group, string _ID, Rect _Rect, TableInfo _Table, UITableGrid _TableGrid, Action<UIBaseTableGridRow> _SelectAction = null)
    {
        UISimpleTableGridRow row = UITools.CreateObject<UISimpleTableGridRow>(_Group, _ID);
        row.Create(_Rect, _Table, _SelectAction, _TableGrid);

        return row;
    }

    override public TableInfo TableInfo
    {
        get
        {
            return m_TableInfo;
        }

        set
        {
            m_TableInfo = value;
            if (m_TableInfo == null)
            {
                ResetLabels();
                return;
            }

            SetLabel(0, m_TableInfo.BlindsToString());
            SetLabel(1, PlayerAmount);
            SetLabel(2, FriendsPlaying);
        }
    }

    private TableInfo m_TableInfo;
}
