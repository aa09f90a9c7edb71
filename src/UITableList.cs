/*
 * Lays out lobby table views in a horizontally draggable strip and keeps the controller's selected
 * table in step with the view the strip settles on. CreateTables reuses or creates one view per
 * TableInfo and tags it with the current RequestID. It hides views from older requests, spaces the
 * rest left to right with padding and margins, and centres and locks the strip when it fits. Drag
 * events disable controls while moving, select the target table when the drag finishes, and on
 * each update move the two private-table views so they sit just outside the strip's ends. Controls
 * stay enabled only on the target table, or on every active table while the strip is locked.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;


public class UITableList : UITableCollection {
	
    public event Action OnUpdate;


    #region Data

    /// <summary>
    /// Registers the new list with the controller's collections and displays before Create runs,
    /// and refuses to build without a controller.
    /// </summary>
    public static UITableList Create(UINode _Group, string _ID, Rect _Rect, UILobbyController _Controller, float _MaxTableWidth = 0.0f, float _MaxTableHeight = 0.0f) {
        if (_Controller == null) {
            Print.LogError("Can't create UITableList without controller!");
            return null;
        }

        UITableList anInstance = UITools.CreateObject<UITableList>(_Group, _ID);
        _Controller.TableCollections.Add(anInstance);
        _Controller.TableDisplays.Add(anInstance);
        anInstance.Create(_Rect, _Controller, _MaxTableWidth, _MaxTableHeight);
        return anInstance;
    }
    #endregion

    #region Methods methods

    private void Create(Rect _Rect, UILobbyController _Controller, float _MaxTableWidth, float _MaxTableHeight) {
        Create(_Rect, _Controller);

        m_MaxTableWidth = _MaxTableWidth;
        m_MaxTableHeight = _MaxTableHeight;

        // Copies the controller's flag into the settings object that the ShowFriends property
        // reads and writes.
        ShowFriends = Controller.ShowFriends;

        // The (1, 0) axis makes the strip drag horizontally only.
        TablesView = UIDraggable.Create(this, "table_view", RectInLCS, new Vector2(1, 0), _Controller.ScrollDraggableMode);
        TablesView.OnFinish += OnTableMoveFinished;
        TablesView.OnUpdate += OnTableMoveUpdate;
        TablesView.OnBegin += OnTableMoveBegan;

        Print.Log(string.Format("Prepare lobby for {0}", ExtensionGameID.GetName(_Controller.GameID)));

        m_LeftPrivateTable = Controller.CreatePrivateTableView(TablesView);
        m_RightPrivateTable = Controller.CreatePrivateTableView(TablesView);
        m_Message = UIText.Create(this, "message", RectInLCS, Language.Get("LOBBY_NO_FRIEND_TABLES"), UIRender.GetStyle("menu_message_label"));

        // Starts hidden; CreateTables decides whether the strip or the message is shown.
        RemoveTables();
    }
    #endregion

	#region Properties

    public UIBaseTableView CurrentTable {
        get { return TablesView.IsNotNULL() && TablesView.gameObject.activeSelf ? TablesView.Target as UIBaseTableView : null; }
    }

    public UIBaseTableView NextTable {
        // The nearest child of the strip other than the current target, or null when the strip is
        // hidden or has no target.
        get { return TablesView.IsNotNULL() && TablesView.gameObject.activeSelf && CurrentTable.IsNotNULL() ? TablesView.GetClosestChild(r => CurrentTable.IsNotEqual(r)) as UIBaseTableView : null; }
    }

    public override bool ShowFriends {
        get { return Controller.SettingsUI.ShowFriends; }
        set { Controller.SettingsUI.ShowFriends = value; }
    }

	#endregion

    #region TableCollection
    public override void RemoveTables() {
        TablesView.gameObject.SetActive(false);
        m_Message.gameObject.SetActive(false);
    }

    public List<UIBaseTableView> GetTables() {
        return TablesView.Movable.GetChilds().OfType<UIBaseTableView>().ToList();
    }
    #endregion

    #region Handler

    private void OnTableMoveFinished(bool _Instant) {
        UpdateTarget();
    }

    private void OnTableMoveUpdate(bool _Instant, bool _Scrolled) {
        UpdatePrivateTableOffsets();

        if (OnUpdate != null) {
            OnUpdate();
        }
    }

    /// <summary>
    /// Turns off controls on every table while a drag is in progress; CheckCtrls turns the right
    /// ones back on afterwards.
    /// </summary>
    private void OnTableMoveBegan(bool _Instant) {
        List<UINode> aTableViews = TablesView.Movable.GetChilds();

        foreach (UIBaseTableView aView in aTableViews) {
            if (aView.IsNotNULL()) {
                aView.EnableCtrls(false, .01f);
            }
        }
    }
    #endregion

    #region SelectableCollection

    public override void SelectTable(TableInfo _Table, bool _Immediate) {
        base.SelectTable(_Table, _Immediate);

        CheckCtrls();
    }

    #endregion

    #region CreateLobby

    /// <summary>
    /// Rebuilds the strip for one request. With no tables, the message replaces the strip only when
    /// friends are being shown; otherwise an empty strip remains.
    /// </summary>
    protected override void CreateTables(List<TableInfo> _Tables, bool _Reload) {
        bool aHasTables = _Tables != null && _Tables.Count > 0;

        TablesView.ResetMoves();

        bool aShowMessage = !aHasTables && ShowFriends;

        TablesView.gameObject.SetActive(!aShowMessage);
        m_Message.gameObject.SetActive(aShowMessage);
        m_Message.Text = Language.Get(Controller.SelectedPlayer == null ? "LOBBY_NO_FRIEND_TABLES" : "LOBBY_FRIEND_NOT_PLAY");
        
        if (aHasTables) {
            // Reuse goes in two passes. The first pass looks up a view with the request ID
            // checked. Tables with no match are then looked up without that check, and a new view
            // is created only when the second lookup also fails.
            List<TableInfo> aNeedToCreateTables = new List<TableInfo>();

            foreach (TableInfo aTableInfo in _Tables) {
                UIBaseTableView aTableView = GetTableView(RequestID, aTableInfo, true);
                if (aTableView.IsNotNULL()) {
                    aTableView.RequestID = RequestID;
                    aTableView.TableInfo = aTableInfo;
                } else {
                    aNeedToCreateTables.Add(aTableInfo);
                }
            }

            foreach (TableInfo aTableInfo in aNeedToCreateTables) {
                UIBaseTableView aTableView = GetTableView(RequestID, aTableInfo, false);
                if (aTableView.IsNULL()) {
                    aTableView = CreateTableView(aTableInfo);
                }

                if (aTableView.IsNotNULL()) {
                    aTableView.RequestID = RequestID;
                    aTableView.TableInfo = aTableInfo;
                }
            }

            // Each view tagged with this request is unlinked and linked again in the order of
            // _Tables, so the layout pass below walks them in list order.
            List<UIBaseTableView> aTableViews = GetTables().Where(_TableView => _TableView.IsNotNULL() && _TableView.RequestID == RequestID).ToList();
            foreach (TableInfo aTableInfo in _Tables) {
				UIBaseTableView aTableView = aTableViews.FirstOrDefault(_TableView => _TableView.TableInfo == aTableInfo);
				if (aTableView.IsNotNULL()) {
					TablesView.Movable.UnlinkChild(aTableView);
					TablesView.Movable.LinkChild(aTableView);
				}
            }
        }

        List<UIBaseTableView> aTables = GetTables();

        foreach (UIBaseTableView aTable in aTables) {
            // Views left over from earlier requests are deactivated rather than destroyed, so a
            // later request can reuse them.
            if (aTable.IsNotNULL()) { aTable.gameObject.SetActive(aTable.RequestID == RequestID); }
        }

		aTables = aTables.FindAll(_Table => _Table.IsNotNULL() && _Table.gameObject.activeSelf);

        float aMaxHeight = 0;
        foreach (UIBaseTableView aTable in aTables) {
            aMaxHeight = Mathf.Max(aMaxHeight, aTable.RectInLCS.height);
        }

        UIBaseTableView aFirstTable = aTables.Count > 0 ? aTables[0] : null;
        if (aFirstTable.IsNotNULL()) {
            m_LeftTableWidth = aFirstTable.RectInLCS.width + aFirstTable.Margin * 2;
        }

		UIBaseTableView aLastTable = aTables.Count > 0 ? aTables[aTables.Count - 1] : null;
        if (aLastTable.IsNotNULL()) {
            m_RightTableWidth = aLastTable.RectInLCS.width + aLastTable.Margin * 2;
        }

        // Container width is the padding at both ends plus each table's width and two margins, and
        // each table's x is the running width plus its margin. For example, padding 50 and two 300
        // px tables with 10 px margins give x = 60 and x = 380 in a 740 px container.
        float aTableContainerWidth = 0;
        if (aTables.Count > 0) {
            aTableContainerWidth += Controller.ScrollDraggablePadding;
            foreach (UIBaseTableView aTable in aTables) {
                aTable.Rect = new Rect(aTableContainerWidth + aTable.Margin, aTable.Rect.y, aTable.Rect.width, aTable.Rect.height);
                aTableContainerWidth += aTable.Rect.width + aTable.Margin * 2;
                aMaxHeight = Mathf.Max(aMaxHeight, aTable.Rect.y + aTable.Rect.height);
            }
            aTableContainerWidth += Controller.ScrollDraggablePadding;
        }

        foreach (UIBaseTableView aTable in aTables) {
            aTable.UpdateScale(true, false);
        }

        // The strip locks when it holds at most one table, or when locking is allowed and the view
        // is wider than the content minus a 5 px tolerance. A locked strip is centred: a 1000 px
        // view holding 740 px of content starts at 500 - 370 = 130.
        bool aLocked = aTables.Count <= 1 || (Controller.CanLock && TablesView.RectInLCS.width > aTableContainerWidth - 5);
        float aLeft = aLocked ? TablesView.RectInLCS.center.x - aTableContainerWidth / 2 : 0;

        TablesView.Behaviour = Controller.ScrollDraggableMode;
        TablesView.Movable.Rect = new Rect(aLeft, 0, aTableContainerWidth, aMaxHeight);
        TablesView.Lock = aLocked;

        if (aLocked && aTables.Count > 0) {
            // Centres on the middle table, index Count / 2, which is the second of two tables.
            TablesView.Recenter(aTables[aTables.Count / 2], true);
        }

        if (_Reload) {
            if (m_LeftPrivateTable.IsNotNULL()) { m_LeftPrivateTable.gameObject.SetActive(Controller.ShowCreatePrivateTables); }
            if (m_RightPrivateTable.IsNotNULL()) { m_RightPrivateTable.gameObject.SetActive(Controller.ShowCreatePrivateTables); }

            UpdateTarget();
        }

        // Runs the move-update handler once so the private views are placed and OnUpdate listeners
        // fire even when nothing was dragged.
        OnTableMoveUpdate(true, false);
    }
    #endregion
	#region Members
	private UIText m_Message;

    private UIBasePrivateView m_LeftPrivateTable = null;

    private UIBasePrivateView m_RightPrivateTable = null;

    private float m_MaxTableWidth = 0;

    private float m_MaxTableHeight = 0;

    /// <summary>
    /// Width of the first active table plus both margins; the left private view is offset from it.
    /// </summary>
    private float m_LeftTableWidth;

    private float m_RightTableWidth;
	#endregion

    /// <summary>
    /// Called when a drag ends and on reload. If the settled table differs from the controller's
    /// current table it is selected; otherwise only the controls are refreshed.
    /// </summary>
    private void UpdateTarget() {
        if (TablesView.Target.IsNULL()) { return; }

        UIBaseTableView aTableView = TablesView.Target as UIBaseTableView;

        if (aTableView.IsNotNULL()) {
            if (Controller.CurrentTable != aTableView.TableInfo) {
                Controller.SelectTable(aTableView.TableInfo, true);
            } else {
                CheckCtrls();
            }
        }
    }

    /// <summary>
    /// Distance of a private view from the strip edge. A view linked to the list sits half a table
    /// plus half its own width out. Otherwise the shift is half of the space this list leaves
    /// beside the table, reduced by half the view's width on HD. For example, a linked 200 px view
    /// beside a 320 px table shifts by 260.
    /// </summary>
    private float GetShiftForPrivateTable(UIBasePrivateView _View, float _TableWidth) {
        if (_View.LinkToList) {
            return (_TableWidth + _View.RectInLCS.width) * 0.5f;
        } else {
            float shiftWidth = (RectInLCS.width - _TableWidth) * 0.5f;
            if (AppConfig.IS_HD) {
                shiftWidth -= 0.5f * _View.RectInLCS.width;
            }
            return shiftWidth;
        }
    }

    private void UpdatePrivateTableOffsets() {
        // A zero-width strip means no active tables. Only one private view is kept, the right one
        // when both exist, and it is centred in the table view.
        if (Mathf.Approximately(TablesView.Movable.Rect.xMax, TablesView.Movable.Rect.xMin)) {
            if (m_LeftPrivateTable.IsNotNULL() && m_RightPrivateTable.IsNotNULL()) {
                m_LeftPrivateTable.gameObject.SetActive(false);
            }

            if (m_LeftPrivateTable.IsNotNULL() || m_RightPrivateTable.IsNotNULL()) {
                Rect aRect = m_RightPrivateTable.IsNotNULL() ? m_RightPrivateTable.Rect : m_LeftPrivateTable.Rect;
                aRect = new Rect(TablesView.RectInLCS.center.x - aRect.width / 2,
                                 (TablesView.RectInLCS.height - aRect.height) / 2,
                                 aRect.width, aRect.height);
                if (m_RightPrivateTable.IsNotNULL()) {
                    m_RightPrivateTable.Rect = aRect;
                } else {
                    m_LeftPrivateTable.Rect = aRect;
                }
            }
        } else {
            if (m_LeftPrivateTable.IsNotNULL()) {
                m_LeftPrivateTable.Rect = new Rect(TablesView.Movable.Rect.xMin - GetShiftForPrivateTable(m_LeftPrivateTable, m_LeftTableWidth),
                                                  (TablesView.RectInLCS.height - m_LeftPrivateTable.Rect.height) * 0.5f,
                                                  m_LeftPrivateTable.Rect.width, m_LeftPrivateTable.Rect.height);
            }

            if (m_RightPrivateTable.IsNotNULL()) {
                // The right view's x is its left edge, so its width is subtracted to mirror the
                // left view's placement from xMin.
                m_RightPrivateTable.Rect = new Rect(TablesView.Movable.Rect.xMax + GetShiftForPrivateTable(m_RightPrivateTable, m_RightTableWidth) - m_RightPrivateTable.RectInLCS.width,
                                                  (TablesView.RectInLCS.height - m_RightPrivateTable.Rect.height) * 0.5f,
                                                  m_RightPrivateTable.Rect.width, m_RightPrivateTable.Rect.height);
            }
        }
    }

    /// <summary>
    /// Maps a game ID to its table view type, with POKER and OMAHA sharing one view. Each view
    /// starts with controls off, and an unknown ID is logged and yields null, which CreateTables
    /// skips.
    /// </summary>
    private UIBaseTableView CreateTableView(TableInfo _Table) {
        switch (_Table.GameID) {
            case GameID.ROULETTE:
                UIBaseTableView aRouletteView = UIRouletteTableView.Create(TablesView.Movable, "table", m_MaxTableWidth, m_MaxTableHeight, Controller.SettingsUI, TablesView, Controller, _Table);
                aRouletteView.EnableCtrls(false, .01f);
                return aRouletteView;

            case GameID.POKER:
            case GameID.OMAHA:
                UIBaseTableView aPokerView = UIPokerTableView.Create(TablesView.Movable, "table", m_MaxTableWidth, m_MaxTableHeight, Controller.SettingsUI, TablesView, Controller, _Table);
                aPokerView.EnableCtrls(false, .01f);
                return aPokerView;

            case GameID.BLACKJACK:
                UIBaseTableView aBlackjackView = UIBlackjackTableView.Create(TablesView.Movable, "table", m_MaxTableWidth, m_MaxTableHeight, Controller.SettingsUI, TablesView, Controller, _Table);
                aBlackjackView.EnableCtrls(false, .01f);
                return aBlackjackView;

            case GameID.BACCARAT:
                UIBaseTableView aBaccaratView = UIBaccaratTableView.Create(TablesView.Movable, "table", m_MaxTableWidth, m_MaxTableHeight, Controller.SettingsUI, TablesView, Controller, _Table);
                aBaccaratView.EnableCtrls(false, .01f);
                return aBaccaratView;

            case GameID.TCPOKER:
                UIBaseTableView aThreeCardView = UIThreeCardPokerTableView.Create(TablesView.Movable, "table", m_MaxTableWidth, m_MaxTableHeight, Controller.SettingsUI, TablesView, Controller, _Table);
                aThreeCardView.EnableCtrls(false, .01f);
                return aThreeCardView;

            case GameID.SBPOKER:
                UIBaseTableView anSBPoker = UISBPokerTableView.Create(TablesView.Movable, "table", m_MaxTableWidth, m_MaxTableHeight, Controller.SettingsUI, TablesView, Controller, _Table);
                anSBPoker.EnableCtrls(false, .01f);
                return anSBPoker;

            case GameID.SLOTS:
                UIBaseTableView slots = UISlotsTableView.Create(TablesView.Movable, "table", m_MaxTableWidth, m_MaxTableHeight, Controller.SettingsUI, TablesView, Controller, _Table);
                slots.EnableCtrls(false, .01f);
                return slots;
        }

        Print.LogError("Unknown table type: " + _Table.GameID);
        return null;
    }

    private UIBaseTableView GetTableView(long _RequestID, TableInfo _Table, bool _CheckID) {
        return GetTableItem(_RequestID, _Table, _CheckID) as UIBaseTableView;
    }

    private void CheckCtrls() {
        if (TablesView.Target.IsNULL()) { return; }

        UIBaseTableView aTableView = TablesView.Target as UIBaseTableView;

        List<UINode> aTableViews = TablesView.Movable.GetChilds();

        foreach (UIBaseTableView aView in aTableViews) {
            if (aView.IsActiveSelf) {
                // Every active table gets controls while the strip is locked; otherwise only the
                // target table does.
                aView.EnableCtrls(TablesView.Lock || aTableView.IsEqual(aView), .01f);
            }
        }
    }
}
