using UnityEngine;

/// <summary>
/// A blackjack table in the lobby's table list: the table, a seat for each of its places on an arc
/// facing the dealer, and the category's minimum and maximum bets. The other dealer games' tables
/// (baccarat, three-card and SB poker) are laid out the same way.
/// </summary>
public class UIBlackjackTableView : UISimpleTableView
{
    /// <summary>
    /// The arc the seats sit on, in the 600 by 447 layout of a table view: its centre, radius and
    /// the angles (degrees, y down) of the outermost seats.
    /// </summary>
    static readonly Vector2 SEATS_CENTER = new Vector2(300f, 120f);
    const float SEATS_RADIUS = 200f;
    const float SEATS_FIRST_ANGLE = 150f;
    const float SEATS_LAST_ANGLE = 30f;

    int m_Places;
    Vector2[] m_PlayerPlaces;

    public static UIBlackjackTableView Create(UINode _Group, string _ID, float _MaxTableWidth, float _MaxTableHeight, UILobbyController.UISettings _Settings, UIDraggable _List, UILobbyController _Controller, TableInfo _TableInfo)
    {
        UIBlackjackTableView view = UITools.CreateObject<UIBlackjackTableView>(_Group, _ID);
        view.Create(_TableInfo, _MaxTableWidth, _MaxTableHeight, _Settings, _List, _Controller);
        return view;
    }

    protected void Create(TableInfo _TableInfo, float _MaxTableWidth, float _MaxTableHeight, UILobbyController.UISettings _Settings, UIDraggable _List, UILobbyController _Controller)
    {
        // The seats are laid out for the table's places; the table itself is set once the view
        // is built, as its setter updates the view.
        m_Places = _TableInfo != null ? _TableInfo.Places : 1;
        Create(_MaxTableWidth, _MaxTableHeight, _Settings, _List, _Controller);
        TableInfo = _TableInfo;
    }

    protected override GameID GameID
    {
        get { return GameID.BLACKJACK; }
    }

    protected override BetMinMax BetMinMax
    {
        get
        {
            BlackjackTableInfo table = TableInfo as BlackjackTableInfo;
            BlackjackCategory category = table != null ? table.Category : null;
            return category != null ? new BetMinMax { MinBet = category.MinBet, MaxBet = category.MaxBet } : new BetMinMax();
        }
    }

    protected override UIStyle TableStyle
    {
        get { return UIRender.GetStyle(AppConfig.IS_HD ? "lobby_table_blackjack_hd" : "lobby_table_blackjack"); }
    }

    /// <summary>
    /// One seat per place of the table the view was built for, spread evenly over the arc from the
    /// dealer's left to right.
    /// </summary>
    protected override Vector2[] PlayerPlaces
    {
        get
        {
            int places = Mathf.Max(m_Places, 1);
            if (m_PlayerPlaces == null || m_PlayerPlaces.Length != places)
            {
                m_PlayerPlaces = new Vector2[places];
                for (int i = 0; i < places; i++)
                {
                    float t = places == 1 ? 0.5f : (float)i / (places - 1);
                    float angle = Mathf.Lerp(SEATS_FIRST_ANGLE, SEATS_LAST_ANGLE, t) * Mathf.Deg2Rad;
                    m_PlayerPlaces[i] = SEATS_CENTER + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * SEATS_RADIUS;
                }
            }
            return m_PlayerPlaces;
        }
    }

    protected override UIStyle SitButtonStyle
    {
        get { return UIRender.GetStyle(AppConfig.IS_HD ? "lobby_sit_button_blackjack_hd" : "lobby_sit_button_blackjack"); }
    }

    /// <summary>
    /// Centres and sizes of the view and play buttons, side by side under the table's middle.
    /// </summary>
    protected override Rect ViewButtonRect
    {
        get { return new Rect(230f, 210f, 120f, 44f); }
    }

    protected override Rect PlayButtonRect
    {
        get { return new Rect(370f, 210f, 120f, 44f); }
    }

    protected override float StakesVOffset
    {
        get { return 150f; }
    }
}
