using UnityEngine;

/// <summary>
/// Table list of the SB poker lobby (HD): one row per table of the controller's current category
/// with its stakes, players and friends.
/// </summary>
public class UISBPokerTableGrid : UITableGrid
{
    private UILobbyControllerSBPoker m_LobbyController;

    override protected UILobbyController Controller
    {
        get
        {
            return m_LobbyController;
        }
        set
        {
            if (value is UILobbyControllerSBPoker)
            {
                m_LobbyController = (UILobbyControllerSBPoker)value;
            }
            else
            {
                Print.LogError("UISBPokerTableGrid only accepts UILobbyControllerSBPoker as LobbyController");
            }
        }
    }

    public override string[] Columns
    {
        get
        {
            // The order matches the label indexes of UISimpleTableGridRow.
            string[] columnsStrings = {
                    "TABLE_GRID_COLUMN_BETS",
                    "TABLE_GRID_COLUMN_PLAYERS",
                    "TABLE_GRID_COLUMN_FRIENDS"
            };

            return columnsStrings;
        }
    }

    override protected UIBaseTableGridRow CreateRow(TableInfo _Table, Rect _Rect, string _Name)
    {
        // Rows are parented to the movable part of the view so they scroll with it.
        return UISimpleTableGridRow.Create(TablesView.Movable, "table_" + _Name, _Rect, _Table, this, SelectRow);
    }
}
