using UnityEngine;

/// <summary>
/// Table list of the lobby's friends tab, whatever the game: one row per table with its stakes,
/// players and friends, and no bet wheel (the tables are the friends', not a category's).
/// </summary>
public class UICommonTableGrid : UITableGrid
{
    public static UICommonTableGrid Create(UINode _Group, string _ID, Rect _Rect, UILobbyController _Controller)
    {
        UICommonTableGrid grid = UITools.CreateObject<UICommonTableGrid>(_Group, _ID);
        grid.Create(_Rect, _Controller);
        return grid;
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

    public override void Create(Rect _Rect, UILobbyController _Controller)
    {
        Create(_Rect, _Controller, false);
    }

    override protected UIBaseTableGridRow CreateRow(TableInfo _Table, Rect _Rect, string _Name)
    {
        // Rows are parented to the movable part of the view so they scroll with it.
        return UISimpleTableGridRow.Create(TablesView.Movable, "table_" + _Name, _Rect, _Table, this, SelectRow);
    }
}
