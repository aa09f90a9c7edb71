using UnityEngine;

/// <summary>
/// Table list of the blackjack lobby (HD): one row per table with its stakes, players and
/// friends; the footer's bet wheel picks the category. It registers itself as a blackjack
/// filter on the controller so the category can be driven from outside.
/// </summary>
public class UIBlackjackTableGrid : UITableGrid, IUIBlackjackTableFilter
{
    private UILobbyControllerBlackjack m_LobbyController;
    private UIBlackjackBuyInWheel m_BuyInWheel;

    override protected UILobbyController Controller
    {
        get
        {
            return m_LobbyController;
        }
        set
        {
            if (value is UILobbyControllerBlackjack)
            {
                m_LobbyController = (UILobbyControllerBlackjack)value;
            }
            else
            {
                Print.LogError("UIBlackjackTableGrid only accepts UILobbyControllerBlackjack as LobbyController");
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
            if (value is UIBlackjackBuyInWheel)
            {
                m_BuyInWheel = (UIBlackjackBuyInWheel)value;
            }
            else
            {
                Print.LogError("UIBlackjackTableGrid only accepts UIBlackjackBuyInWheel as BetsWheel");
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
        var lController = _Controller as UILobbyControllerBlackjack;
        if (lController == null)
        {
            Print.LogError("Expected UILobbyControllerBlackjack!");
            return;
        }

        base.Create(_Rect, _Controller);
        // The matching Remove is in DoDestroy.
        lController.BlackjackTableFilters.Add(this);

        BetsWheel = UIBlackjackBuyInWheel.Create(Footer, "wheel", Footer.RectInLCS, lController, AppConfig.IS_HD);
    }

    override protected void DoDestroy()
    {
        if (m_LobbyController != null)
        {
            m_LobbyController.BlackjackTableFilters.Remove(this);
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
