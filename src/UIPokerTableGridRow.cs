/*
 * Shows one poker table as a lobby grid row. The static Create builds the row object and passes
 * the table, the select action and the owning grid to the base Create. The TableInfo setter keeps
 * only PokerTableInfo values and fills five labels: blinds, buy-in, average pot, seated players
 * against places, and speed.
 */
using System;
using UnityEngine;

public class UIPokerTableGridRow : UIBaseTableGridRow
{

    public static UIPokerTableGridRow Create(UINode _Group, string _ID, Rect _Rect, TableInfo _Table, UITableGrid _TableGrid, Action<UIBaseTableGridRow> _SelectAction = null)
    {
        var row = UITools.CreateObject<UIPokerTableGridRow>(_Group, _ID);
        row.Create(_Rect, _Table, _SelectAction, _TableGrid);
        return row;
    }
    
    PokerTableInfo m_TableInfo;
    public override TableInfo TableInfo
    {
        get
        {
            return m_TableInfo;
        }

        set
        {
            m_TableInfo = value as PokerTableInfo;

            // A null or non-poker value is stored as null and the labels keep their previous text.
            if (m_TableInfo == null)
            {
                Print.LogWarning("Table is null or isn't PokerTableInfo: " + value);
                return;
            }

            if (m_TableInfo != null)
            {
                SetLabel(0, m_TableInfo.BlindsToString());
                SetLabel(1, m_TableInfo.Buyin.ToString());
                // The average pot is shown as compact cash text after a dollar sign.
                SetLabel(2, string.Format("${0}", Utility.CashToCompactString(m_TableInfo.AveragePot)));
                // Seated players over total places; for example, 3 players at a 9-place table show
                // "3/9".
                SetLabel(3, string.Format("{0}/{1}", m_TableInfo.Players.Length, m_TableInfo.Places));
                SetLabel(4, m_TableInfo.SpeedToString());
            }
            else
            {
                ResetLabels();
            }
        }
    }
}
