using UnityEngine;

/// <summary>
/// Table list of the three-card poker lobby (HD): one row per table with its stakes, players and
/// friends; the footer's bet wheel picks the category. It registers itself as a three-card poker
/// filter on the controller so the category can be driven from outside.
/// </summary>
public class UIThreeCardPokerTableGrid : UITableGrid, IUIThreeCardPokerTableFilter
{
    private UILobbyControllerThreeCardPoker m_LobbyController;
    private UIThreeCardPokerBuyInWheel m_BuyInWheel;

    override protected UILobbyController Controller
    {
        get
        {
            return m_LobbyController;
        }
        set
        {
            if (value is UILobbyControllerThreeCardPoker)
            {
                m_LobbyController = (UILobbyControllerThreeCardPoker)value;
            }
            else
            {
                Print.LogError("UIThreeCardPokerTableGrid only accepts UILobbyControllerThreeCardPoker as LobbyController");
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
            if (value is UIThreeCardPokerBuyInWheel)
            {
                m_BuyInWheel = (UIThreeCardPokerBuyInWheel)value;
            }
            else
            {
                Print.LogError("UIThreeCardPokerTableGrid only accepts UIThreeCardPokerBuyInWheel as BetsWheel");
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

    public override void Create(Rect _Rect, UILobbyController _Controller)
    {
        var lController = _Controller as UILobbyControllerThreeCardPoker;
        if (lController == null)
        {
            Print.LogError("Expected UILobbyControllerThreeCardPoker!");
            return;
        }

        base.Create(_Rect, _Controller);
        // The matching Remove is in DoDestroy.
        lController.ThreeCardPokerTableFilter.Add(this);

        BetsWheel = UIThreeCardPokerBuyInWheel.Create(Footer, "wheel", Footer.RectInLCS, lController, AppConfig.IS_HD);
    }

    override protected void DoDestroy()
    {
        if (m_LobbyController != null)
        {
            m_LobbyController.ThreeCardPokerTableFilter.Remove(this);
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
        return UISimpleTableGridRow.Create(TablesView.Movable, "table_" + _Name, _Rect, _Table, this, SelectRow);
    }
}
