/*
 * A lobby tile for one slots table: the static factory makes the object and the private Create
 * fills it, then a UISlotsTable is drawn with a captionless play button over the same rect. Tile
 * values (type, jackpot, lines, bets, first player, affordability) are read fresh from the table
 * info, with fallbacks when it is not slots info. With a slots lobby controller, the view listens
 * to its animator and passes the animation phase to the table. Enabling refreshes and
 * resubscribes; disabling removes the drawn table and unsubscribes.
 */
using UnityEngine;

public class UISlotsTableView : UIBaseTableView
{
    private UISlotsTable m_Table;
    private UIButton m_PlayButton;
    Vector2 m_Offset;

    public static UISlotsTableView Create (UINode _Group, string _ID, float _MaxTableWidth, float _MaxTableHeight, UILobbyController.UISettings _Settings, UIDraggable _List, UILobbyController _Controller, TableInfo _TableInfo)
    {
        // The instance Create assigns TableInfo before base.Create and CreateTable, which read it
        // through the derived properties below.
        UISlotsTableView l_Result = UITools.CreateObject<UISlotsTableView>(_Group, _ID);
        l_Result.Create (_TableInfo, _MaxTableWidth, _MaxTableHeight, _Settings, _List, _Controller);

        return l_Result;
    }

    public SlotsType SlotsType
    {
        // INVALID when the info is not slots info; UpdateView compares the drawn table's type with
        // this, so a change of type rebuilds the table.
        get => (TableInfo as SlotsTableInfo) is var l_Info && l_Info != null ? l_Info.SlotsType : SlotsType.INVALID;
    }

    string CategoryBets
    {
        get
        {
            var l_Info = TableInfo as SlotsTableInfo;
            if (l_Info == null)
                return string.Empty;

            SlotsCategory l_Category = l_Info.Category;
            return l_Category != null ? l_Category.BetsString () : string.Empty;
        }
    }

    long JackpotAmount
    {
        get
        {
            var l_Info = TableInfo as SlotsTableInfo;
            // -1 means no jackpot, as distinct from a jackpot whose amount is 0.
            if (l_Info == null)
                return -1;

            SlotsJackpotInfo l_JackpotInfo = l_Info.JackpotInfo;
            if (l_JackpotInfo == null)
                return -1;

            return l_JackpotInfo.Amount;
        }
    }

    int LinesCount
    {
        get => (TableInfo as SlotsTableInfo) is var l_Info && l_Info != null ? l_Info.LinesCount : 0;
    }

    bool Available
    {
        get
        {
            if (TableInfo == null || Account.instance.Info == null)
                return false;

            // A missing buy-in makes the table unavailable; for example a RealAmount of 500
            // against a MinBuyin of 1000 gives false.
            return TableInfo.Buyin != null && Account.instance.Info.RealAmount >= TableInfo.Buyin.MinBuyin;
        }
    }

    PlayerInfo PlayerInfo
    {
        get
        {
            var l_Info = TableInfo as SlotsTableInfo;
            if (l_Info == null || l_Info.Players == null || l_Info.Players.Length == 0)
                return null;

            // Only the first player is shown on the tile.
            return l_Info.Players [0];
        }
    }

    public override bool HasBuyinInfo
    {
        get { return true; }
    }

    public override float Margin
    {
        get
        {
            float l_Result = 0;
            // 50 units on HD and 120 otherwise, only while friends are shown; 0 in every other
            // case.
            if (Controller != null && Controller.ShowFriends)
                l_Result = AppConfig.IS_HD ? 50 : 120;

            return l_Result;
        }
    }

    protected override float TableWidth
    {
        get { return SlotsUtils.TableWidth; }
    }

    public override Color TableColor
    {
        set
        {
            if (m_Table.IsNotNULL ())
                m_Table.TableColor = value;
        }
    }

    SlotsLobbyAnimator Animator
    {
        get => (Controller as UILobbyControllerSlots) is var l_Controller && l_Controller != null ? l_Controller.Animator : null;
    }

    protected override void DoEnable ()
    {
        base.DoEnable ();

        UpdateView ();

        if (Animator != null)
        {
            // Reset to 0 first, so a tile that ProcessPhase does not match keeps phase 0.
            if (m_Table.IsNotNULL ())
                m_Table.Phase = 0;

            ProcessPhase (Animator.Phase);

            SubscribeToAnimator ();
        }
    }

    protected override void DoDisable ()
    {
        base.DoDisable ();

        if (m_Table.IsNotNULL ())
        {
            m_Table.Remove ();
        }

        if (Animator != null)
        {
            Animator.OnAnimationStarted -= SlotsLobbyAnimator_OnAnimationStarted;
            Animator.OnPhaseChanged -= SlotsLobbyAnimator_OnPhaseChanged;
        }
    }

    void Create (TableInfo _TableInfo, float _MaxTableWidth, float _MaxTableHeight, UILobbyController.UISettings _Settings, UIDraggable _List, UILobbyController _Controller)
    {
        TableInfo = _TableInfo;
        base.Create (_MaxTableWidth, _MaxTableHeight, _Settings, _List, _Controller);

        CreateTable ();

        if (Animator != null)
        {
            SubscribeToAnimator ();
        }
    }

    void SubscribeToAnimator ()
    {
        // Create and DoEnable both subscribe, so any existing handler is removed first. Each event
        // then runs once until DoDisable removes the pair.
        Animator.OnAnimationStarted -= SlotsLobbyAnimator_OnAnimationStarted;
        Animator.OnPhaseChanged -= SlotsLobbyAnimator_OnPhaseChanged;
        Animator.OnAnimationStarted += SlotsLobbyAnimator_OnAnimationStarted;
        Animator.OnPhaseChanged += SlotsLobbyAnimator_OnPhaseChanged;
    }

    protected override void UpdateView ()
    {
        // Inactive views skip the refresh; DoEnable calls UpdateView again when the view becomes
        // active.
        if (gameObject.activeInHierarchy == false)
            return;

        base.UpdateView ();

        var l_Narrow = (Controller != null && Controller.ShowFriends);

        // Slots type and narrow layout are fixed when the table is created, so it is updated in
        // place only if both still match. Toggling ShowFriends flips l_Narrow and sends the view
        // to CreateTable.
        if (m_Table.IsNotNULL () && m_Table.SlotsType == SlotsType && m_Table.Narrow == l_Narrow)
        {
            m_Table.UpdateView (SlotsType, Available, JackpotAmount, LinesCount, CategoryBets, PlayerInfo, Controller != null ? MultiviewManager.Instance.GetBucketBySlot (Controller.Slot) : null);
        }
        else
            CreateTable ();
    }

    void CreateTable ()
    {
        // With no Origin nothing is built and any existing table and button stay.
        if (Origin.IsNULL ())
            return;

        if (m_Table.IsNotNULL ())
            m_Table.Remove ();

        if (m_PlayButton.IsNotNULL ())
            m_PlayButton.Remove ();

        var l_Narrow = (Controller != null && Controller.ShowFriends);

        m_Table = UISlotsTable.Create (Origin, Origin.RectInLCS, SlotsType, l_Narrow, JackpotAmount, CategoryBets, LinesCount, Available, PlayerInfo, Controller != null ? MultiviewManager.Instance.GetBucketBySlot (Controller.Slot) : null);
        // The button spans Origin.RectInLCS like the table, so a click anywhere on the tile runs
        // DoPlay.
        m_PlayButton = UIButton.Create (Origin, "play", Origin.RectInLCS, string.Empty, UIStyle.none, DoPlay, null);
    }

    protected override Rect GetRect (float _MaxHeight)
    {
        return new Rect (0, 0, TableWidth, _MaxHeight);
    }

    protected override float GetScale ()
    {
        return 1;
    }

    void DoPlay ()
    {
        // Clicks do nothing while the animator holds a table view.
        if ((Animator != null) && Animator.TableView.IsNotNULL ())
            return;

        var l_Info = TableInfo as SlotsTableInfo;
        if (l_Info == null)
            return;

        Categories l_Categories = DeskCategoriesGroup.GetCategories(GameID.SLOTS);
        // The current slots category is set before the chip check, so it changes even when the
        // player cannot afford the table.
        l_Categories.Current = l_Categories.GetCategoryByID (l_Info.CategoryID);

        if (GameManager.instance.IsEnoughChips (TableInfo.Buyin.MinBuyin, null, "NOT_ENOUGH_CHIPS_TITLE", null))
        {
            UISlotsLoader.LoaderFactory l_Factory = null;
            // A loader factory is built only on non-HD with a slots controller; otherwise null is
            // passed to TableManager.
            if (!AppConfig.IS_HD && Controller.GameID == GameID.SLOTS)
                l_Factory = new UISlotsLoader.LoaderFactory (SlotsType, this, Animator, Controller != null ? Controller.Slot : MultiviewSlot.ALL);

            TableManager.Instance.Create (l_Info, Controller.Return, null, true, l_Factory);
        }
    }

    void ProcessPhase (float _Phase)
    {
        var l_TableView = Animator.TableView;
        var l_SlotsType = Animator.SlotsType;

        // A tile follows the phase if the animator tracks this exact view, or tracks no view and
        // this tile has the animator's slots type; for example, with no tracked view and two tiles
        // of that type, both animate.
        var l_TheSame = l_TableView.IsNotNULL () && Equals (this, l_TableView);
        var l_KindOf = l_TableView.IsNULL () && l_SlotsType == SlotsType;

        if (m_Table.IsNotNULL ())
        {
            if (l_TheSame || l_KindOf)
                m_Table.Phase = _Phase;
        }
    }

    protected override void DoView ()
    {
        // As in DoPlay, observing is skipped while the animator holds a table view.
        if ((Animator != null) && Animator.TableView.IsNotNULL ())
            return;

        TableManager.Instance.Observe (TableInfo, Controller.Return, ExternalApp.Location.TABLES, null);
    }

    void SlotsLobbyAnimator_OnAnimationStarted ()
    {
        // The refresh comes first so a rebuilt table also receives the current phase.
        UpdateView ();
        ProcessPhase (Animator.Phase);
    }

    void SlotsLobbyAnimator_OnPhaseChanged (float _Phase)
    {
        ProcessPhase (_Phase);
    }
}
