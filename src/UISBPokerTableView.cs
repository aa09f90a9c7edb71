using UnityEngine;

/// <summary>
/// An SB poker table in the lobby's table list: laid out as a blackjack table, with its own
/// table picture and its category's bets.
/// </summary>
public class UISBPokerTableView : UIThreeCardPokerTableView
{
    public static new UISBPokerTableView Create(UINode _Group, string _ID, float _MaxTableWidth, float _MaxTableHeight, UILobbyController.UISettings _Settings, UIDraggable _List, UILobbyController _Controller, TableInfo _TableInfo)
    {
        UISBPokerTableView view = UITools.CreateObject<UISBPokerTableView>(_Group, _ID);
        view.Create(_TableInfo, _MaxTableWidth, _MaxTableHeight, _Settings, _List, _Controller);
        return view;
    }

    protected override GameID GameID
    {
        get { return GameID.SBPOKER; }
    }

    protected override BetMinMax BetMinMax
    {
        get
        {
            SBPokerTableInfo table = TableInfo as SBPokerTableInfo;
            SBPokerCategory category = table != null ? table.Category : null;
            return category != null ? new BetMinMax { MinBet = category.MinBet, MaxBet = category.MaxBet } : new BetMinMax();
        }
    }

    protected override UIStyle TableStyle
    {
        get { return UIRender.GetStyle(AppConfig.IS_HD ? "lobby_table_sbpoker_hd" : "lobby_table_sbpoker"); }
    }
}
