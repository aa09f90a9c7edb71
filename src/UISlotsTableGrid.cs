using System;
using UnityEngine;

/// <summary>
/// Table list of the slots lobby (HD): one row per machine with its bet per line, players and
/// friends; the footer's bet wheel picks the category. It registers itself as a slots filter on
/// the controller so the category can be driven from outside.
/// </summary>
public class UISlotsTableGrid : UITableGrid, IUISlotsTableFilter
{
    private UILobbyControllerSlots m_LobbyController;
    private UISlotsBuyInWheel m_BuyInWheel;

    override protected UILobbyController Controller
    {
        get
        {
            return m_LobbyController;
        }
        set
        {
            if (value is UILobbyControllerSlots)
            {
                m_LobbyController = (UILobbyControllerSlots)value;
            }
            else
            {
                Print.LogError("UISlotsTableGrid only accepts UILobbyControllerSlots as LobbyController");
            }
        }
    }

    override protected UIBuyInWheelLobby BetsWheel
    {
        get
        {
            return m_BuyInWheel;
        }
        set
        {
            if (value is UISlotsBuyInWheel)
            {
                m_BuyInWheel = (UISlotsBuyInWheel)value;
            }
            else
            {
                Print.LogError("UISlotsTableGrid only accepts UISlotsBuyInWheel as BetsWheel");
            }
        }
    }

    public override string[] Columns
    {
        get
        {
            // The order must match the label indexes used by UISlotsTableGridRow: 0 bets, 1
            // players, 2 friends.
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
        var lController = _Controller as UILobbyControllerSlots;
        if (lController == null)
        {
            Print.LogError("Expected UILobbyControllerSlots!");
            return;
        }

        base.Create(_Rect, _Controller);
        // The matching Remove is in DoDestroy.
        lController.SlotsTableFilters.Add(this);

        BetsWheel = UISlotsBuyInWheel.Create(Footer, "wheel", Footer.RectInLCS, lController, AppConfig.IS_HD);
    }

    override protected void DoDestroy()
    {
        if (m_LobbyController != null)
        {
            m_LobbyController.SlotsTableFilters.Remove(this);
        }
        base.DoDestroy();
    }

    public void UpdateCategory(string _CategoryID, bool _Instant)
    {
        if (m_BuyInWheel.IsNotNULL())
        {
            m_BuyInWheel.UpdateCategory(_CategoryID, _Instant);
        }
    }

    override protected UIBaseTableGridRow CreateRow(TableInfo _Table, Rect _Rect, string _Name)
    {
        // Rows are parented to the movable part of the view so they scroll with it.
        return UISlotsTableGridRow.Create(TablesView.Movable, "table_" + _Name, _Rect, _Table, this, SelectRow);
    }
}

/// <summary>
/// One row of the slots table list; the columns are filled from a SlotsTableInfo.
/// </summary>
public class UISlotsTableGridRow : UIBaseTableGridRow
{
    public static UISlotsTableGridRow Create(UINode _Group, string _ID, Rect _Rect, TableInfo _Table, UITableGrid _TableGrid, Action<UIBaseTableGridRow> _SelectAction = null)
    {
        UISlotsTableGridRow row = UITools.CreateObject<UISlotsTableGridRow>(_Group, _ID);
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
            m_TableInfo = value as SlotsTableInfo;
            if (m_TableInfo == null)
            {
                Print.LogWarning("Table is null or isn't SlotsTableInfo: " + value);
                ResetLabels();
                return;
            }

            SetLabel(0, m_TableInfo.Category != null ? m_TableInfo.Category.BetsString() : string.Empty);
            SetLabel(1, PlayerAmount);
            SetLabel(2, FriendsPlaying);
        }
    }

    private SlotsTableInfo m_TableInfo;
}
