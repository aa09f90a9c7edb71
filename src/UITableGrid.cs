/*
 * Builds a scrollable, sortable lobby grid of game tables, with subclasses chosen per game
 * supplying the column titles and the row widgets. The static Create picks the subclass. The
 * instance Create lays out a header with column titles, an optional footer, a clipped viewport
 * with striped background rows, and a draggable, vertically scrolling view. CreateTables is then
 * called with each table list: it reuses rows or creates new ones, hides rows left over from
 * earlier requests, orders the rows and appends a new-table button. Sort buttons registered
 * through AddSortColumn keep the chosen column and direction, and pass a comparison to the
 * controller, which does the actual sorting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class UITableGrid : UITableCollection {
    #region Constants
    /// <summary>
    /// Layout sizes in pixels. These are instance fields rather than consts, so a subclass can
    /// change them before Create runs.
    /// </summary>
    protected float HEADER_SPLIT = 20f;
    protected float HEADER_HEIGHT = 66f;
    protected float FOOTER_HEIGHT = 47f;
    #endregion

    #region Fields
    private UINode m_TablesBackground;
    private UINode m_TablesHolder;

    /// <summary>
    /// Pool of striped background row images. It only grows; rows past the current count are
    /// deactivated, not destroyed.
    /// </summary>
    private List<UINode> m_RowNodes = new List<UINode>();

    private UINode m_NewTableButton;

    /// <summary>
    /// Sort buttons and arrows are keyed by column index, so each column gets at most one of each.
    /// </summary>
    private Dictionary<int, UIButton> m_SortButtons = new Dictionary<int, UIButton>();
    private Dictionary<int, UIImage> m_SortArrows = new Dictionary<int, UIImage>();

    /// <summary>
    /// -1 means no column is chosen, and SortTable then falls back to the controller's default
    /// order.
    /// </summary>
    private int m_SortColumn = -1;
    private int m_BackgroundRows;
    private bool m_CreateFooter;
    private int m_Rows;
    #endregion

    #region Constructors
    protected UITableGrid() { }

    /// <summary>
    /// Returns null for any GameID without a case here, so callers must check the result. Each case
    /// creates the subclass object under _Group and then calls its Create with the rect and
    /// controller.
    /// </summary>
    public static UITableGrid Create(UINode _Group, string _ID, Rect _Rect, UILobbyController _Controller) {
        switch (_Controller.GameID) {
        case GameID.BACCARAT:
            UIBaccaratTableGrid baccaratTableGrid = UITools.CreateObject<UIBaccaratTableGrid>(_Group, _ID);
            baccaratTableGrid.Create(_Rect, _Controller);
            return baccaratTableGrid;
        case GameID.BLACKJACK:
            UIBlackjackTableGrid blackjackTableGrid = UITools.CreateObject<UIBlackjackTableGrid>(_Group, _ID);
            blackjackTableGrid.Create(_Rect, _Controller);
            return blackjackTableGrid;
        case GameID.ROULETTE:
            UIRouletteTableGrid rouletteTableGrid = UITools.CreateObject<UIRouletteTableGrid>(_Group, _ID);
            rouletteTableGrid.Create(_Rect, _Controller);
            return rouletteTableGrid;
        case GameID.POKER:
            UITexasTableGrid texasTableGrid = UITools.CreateObject<UITexasTableGrid>(_Group, _ID);
            texasTableGrid.Create(_Rect, _Controller);
            return texasTableGrid;
        case GameID.OMAHA:
            UIOmahaTableGrid omahaTableGrid = UITools.CreateObject<UIOmahaTableGrid>(_Group, _ID);
            omahaTableGrid.Create(_Rect, _Controller);
            return omahaTableGrid;
        case GameID.SLOTS:
            UISlotsTableGrid slotsTableGrid = UITools.CreateObject<UISlotsTableGrid>(_Group, _ID);
            slotsTableGrid.Create(_Rect, _Controller);
            return slotsTableGrid;
        case GameID.TCPOKER:
            UIThreeCardPokerTableGrid threeCardPokerTableGrid = UITools.CreateObject<UIThreeCardPokerTableGrid>(_Group, _ID);
            threeCardPokerTableGrid.Create(_Rect, _Controller);
            return threeCardPokerTableGrid;
        case GameID.SBPOKER:
            UISBPokerTableGrid sbPokerTableGrid = UITools.CreateObject<UISBPokerTableGrid>(_Group, _ID);
            sbPokerTableGrid.Create(_Rect, _Controller);
            return sbPokerTableGrid;
        default:
            return null;
        }
    }
    #endregion


    #region Properties

    #region Abstract properties
    public abstract string[] Columns { get; }
    protected abstract UIBaseTableGridRow CreateRow(TableInfo _Table, Rect _Rect, string _Name);
    #endregion

    /// <summary>
    /// Sorts by player count, largest first unless inverted. Example: A has 5 players and B has 3,
    /// so (5 - 3) * -1 = -2 and A comes before B; with InvertedSorting the result is +2 and B comes
    /// first.
    /// </summary>
    protected Comparison<TableInfo> SortByPlayersLength {
        get {
            return (_A, _B) => (_A.Players.Length - _B.Players.Length) * (InvertedSorting ? 1 : -1);
        }
    }

    /// <summary>
    /// The setter raises the value to at least MinimumRows, so the viewport is always filled with
    /// stripes. It creates missing stripe images, alternating between two styles, activates the
    /// first value of them and deactivates the rest.
    /// </summary>
    private int BackgroundRows {
        get { return m_BackgroundRows; }
        set {
            value = Mathf.Max(value, MinimumRows());

            for (int i = m_RowNodes.Count; i < value; ++i) {
                m_RowNodes.Add(UIImage.Create(m_TablesBackground, "background_row_" + i, RowRect(i), i % 2 == 0 ? UIRender.GetStyle("table_grid_rows_odd") : UIRender.GetStyle("table_grid_rows_even"), false));
            }
            for (int i = 0; i < value; ++i) {
                m_RowNodes[i].gameObject.SetActive(true);
            }
            for (int i = value; i < m_RowNodes.Count; ++i) {
                m_RowNodes[i].gameObject.SetActive(false);
            }

            m_BackgroundRows = value;
        }
    }

    /// <summary>
    /// Setting Rows also sets BackgroundRows, so the stripes never run short of the table rows.
    /// </summary>
    private int Rows {
        get { return m_Rows; }
        set {
            m_Rows = value; BackgroundRows = value;
        }
    }

    protected UINode Header { get; private set; }
    protected UINode Footer { get; private set; }
    protected virtual UIBuyInWheelLobby BetsWheel { get; set; }
    protected Dictionary<Enum, UIButton> Buttons { get; set; }
    protected bool InvertedSorting { get; private set; }

    private UIStyle LineStyle {
        get {
            return UIRender.GetStyle("table_grid_header_bg_line_hd");
        }
    }

    /// <summary>
    /// The area below the header that holds the rows, in local coordinates. It ends above the
    /// footer only when a footer was requested, so m_CreateFooter must be set before this is read.
    /// </summary>
    private Rect TablesViewRect {
        get {
            return Rect.MinMaxRect(
                RectInLCS.xMin,
                HEADER_HEIGHT,
                RectInLCS.xMax,
                RectInLCS.yMax - (m_CreateFooter ? FOOTER_HEIGHT : 0f)
            );
        }
    }

    /// <summary>
    /// The default Create always builds a footer.
    /// </summary>
    public override void Create(Rect _Rect, UILobbyController _Controller) {
        Create(_Rect, _Controller, true);
    }

    public void Create(Rect _Rect, UILobbyController _Controller, bool _CreateFooter) {
        //Create Grid

        base.Create(_Rect, _Controller);

        // Set before TablesViewRect is first read a few lines below; otherwise the viewport height
        // would ignore the footer.
        m_CreateFooter = _CreateFooter;

        Buttons = new Dictionary<Enum, UIButton>();

        UIStyle frameStyle = null;

        if (AppConfig.IS_HD)
            frameStyle = UIRender.GetStyle("dialog_frame_hd");
        else
            frameStyle = UIRender.GetStyle("dialog_frame");

        UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle("table_grid_rows_even"), false);

        //Background
        m_TablesHolder = UINode.Create(
            this,
            "background_holder",
            TablesViewRect,
            false
        );

        // Clipping hides rows scrolled outside the viewport.
        m_TablesHolder.EnableAttribute(UIAttributeClipping.ID, true);

        m_TablesBackground = UINode.Create(
            m_TablesHolder,
            "background",
            m_TablesHolder.RectInLCS,
            false
        );

        //Create Grid Header
        Rect headerRect = RectInLCS;
        headerRect.height = HEADER_HEIGHT;
        Header = UINode.Create(
            this,
            "header",
            headerRect,
            false
        );

        CreateBackground(Header);

        // One line sits HEADER_SPLIT above the header bottom and one at the bottom itself; the
        // column titles and sort buttons fill the strip between them.
        UIImage.Create(Header,
                       "column_above_line",
                       new Rect(0f, Header.RectInLCS.height - HEADER_SPLIT, Header.RectInLCS.width, LineStyle.SpriteSize.height),
                       LineStyle,
                       false);


        UIImage.Create(Header,
                       "column_below_line",
                       new Rect(0f, Header.RectInLCS.height, Header.RectInLCS.width, LineStyle.SpriteSize.height),
                       LineStyle,
                       false);

        // Separators start at column 1 because column 0 begins at the left edge.
        for (int i = 1; i < Columns.Length; ++i) {
            UIImage.Create(Header,
                            "column_separator_" + i,
                            new Rect(ColumnOffset(i), Header.RectInLCS.height, 0f, 0f),
                            UIRender.GetStyle("table_grid_column_separator"),
                            false);
        }

        for (int i = 0; i < Columns.Length; ++i) {
            UIText.Create(Header,
                          "column_name_" + i,
                          ColumnRect(i),
                          Language.Get(Columns[i]),
                          UIRender.GetStyle("table_grid_column_title"),
                          false);
        }

        //Create Grid Footer
        if (_CreateFooter) {
            Rect footerRect = Rect.MinMaxRect(RectInLCS.xMin, RectInLCS.yMax - FOOTER_HEIGHT, RectInLCS.xMax, RectInLCS.yMax);
            Footer = UINode.Create(
                this,
                "footer",
                footerRect,
                false
            );
            CreateBackground(Footer);

            UIImage.Create(Footer,
                           "footer_line",
                           new Rect(0f, 0f, Footer.RectInLCS.width, LineStyle.SpriteSize.height),
                           LineStyle,
                           false);
        }

        //Create Background for grid
        UIResizableNode.Create(this, "ResizableNode", RectInLCS, _Node => {
            UIFrame.Create(
                _Node,
                "frame",
                frameStyle.AddPaddingToRect(_Node.RectInLCS, UIStyleStateType.Normal),
                frameStyle
            );
        });

        // Setting 0 is raised to MinimumRows, so an empty grid still shows a full set of stripes.
        BackgroundRows = 0;

        // Repeated Create calls remove the previous view first, so the old view is not left behind
        // alongside the new one.
        if (TablesView.IsNotNULL()) {
            TablesView.Remove();
        }

        TablesView = UIDraggable.Create(m_TablesHolder,
                         "table_view",
                         m_TablesHolder.RectInLCS,
                         new Vector2(0, 1),
                         UIDraggable.DraggableBehavior.None);

        UIScrollView.Create(m_TablesHolder,
             "ScrollViewController",
             m_TablesHolder.RectInLCS,
             TablesView,
             UIScrollView.Oreintation.Vertical);

        // Keeps the background stripes in step with dragging; the call right after applies the
        // starting position once.
        TablesView.OnUpdate += OnTableMove;

        OnTableMove(true);
    }

    /// <summary>
    /// Marks only the row whose TableInfo equals _Table (compared with ==) as selected and clears
    /// the rest. It scrolls to that row unless the user is pressing the view, so it does not fight
    /// a drag in progress.
    /// </summary>
    public override void SelectTable(TableInfo _Table, bool _Immediate) {
        if (BetsWheel.IsNotNULL()) {
            BetsWheel.SelectTable(_Table, _Immediate);
        }

        if (TablesView.IsNotNULL() && TablesView.Movable.IsNotNULL()) {
            foreach (UIBaseTableGridRow child in TablesView.Movable.GetChilds().OfType<UIBaseTableGridRow>()) {
                child.Selected = child.TableInfo == _Table;

                if (child.Selected && !TablesView.Pressed) {
                    TablesView.MoveTo(child, _Immediate);
                }
            }
        }
    }

    /// <summary>
    /// Rows are not removed here; CreateTables hides stale rows instead.
    /// </summary>
    public override void RemoveTables() {
    }

    /// <summary>
    /// Always false, and assignments are ignored.
    /// </summary>
    public override bool ShowFriends {
        get {
            return false;
        }
        set { }
    }

    /// <summary>
    /// Reconciles the visible rows with _Tables for the current RequestID. A null or empty list
    /// gives zero rows, while the stripes and the new-table button are still built.
    /// </summary>
    protected override void CreateTables(List<TableInfo> _Tables, bool _Reload) {
        bool friends = (_Tables != null && _Tables.Count > 0);

        if (TablesView.IsNotNULL()) {
            TablesView.gameObject.SetActive(true);
        }
        else {
            Print.LogError("TablesView is null!");
            return;
        }

        // Sizes the background before any rows are placed.
        Rows = friends ? _Tables.Count : 0;

        List<TableInfo> needCreation = new List<TableInfo>();
        //Update values of items at current positions

        if (friends) {
            // First pass: a row found with the ID check on is stamped with the current RequestID
            // and the new TableInfo. Tables without such a row are queued for the second pass.
            for (int j = 0; j < _Tables.Count; ++j) {
                UIBaseTableGridRow UpdatedTableRow = GetTableRow(RequestID, _Tables[j], true);
                if (UpdatedTableRow.IsNotNULL()) {
                    UpdatedTableRow.RequestID = RequestID;
                    UpdatedTableRow.TableInfo = _Tables[j];
                }
                else {
                    needCreation.Add(_Tables[j]);
                }
            }
        }

        // Second pass: the row is looked up again without the ID check. A returned row is reused,
        // otherwise a new one is created. The RowRect(k) given here is temporary, because the
        // positioning loop below moves every row to its final place.
        for (int k = 0; k < needCreation.Count; ++k) {
            UIBaseTableGridRow UpdatedTableRow = GetTableRow(RequestID, needCreation[k], false);
            if (UpdatedTableRow.IsNULL()) {
                UpdatedTableRow = CreateRow(needCreation[k], RowRect(k), k.ToString());
            }
            else {
                UpdatedTableRow.TableInfo = needCreation[k];
            }
            UpdatedTableRow.RequestID = RequestID;
        }

        // Rows not stamped with the current RequestID belong to an earlier request and are hidden
        // rather than destroyed.
        List<UIBaseTableGridRow> tableRows = TablesView.Movable.GetChilds().OfType<UIBaseTableGridRow>().ToList();
        foreach (var row in tableRows) {
            row.gameObject.SetActive(row.RequestID == RequestID);
        }

        // Places each row by matching table ID, so the screen order follows _Tables. Example: the
        // table at index 2 gets RowRect(2), which has y = 60.
        for (int i = 0; friends && i < _Tables.Count; ++i) {
            int newRowIndex = i;
            UIBaseTableGridRow UpdatedTableRow = tableRows.Find(_Row => {
                if (_Row.TableInfo == null) {
                    Print.LogError("TableInfo is null!");
                    return false;
                }
                return (_Row.TableInfo.ID == _Tables[newRowIndex].ID);
            });
            if (UpdatedTableRow.IsNotNULL()) {
                UpdatedTableRow.Rect = RowRect(i);
            }
            else {
                Print.LogError("Can't find row for table ID: " + _Tables[newRowIndex].ID);
            }
        }

        // Runs after Rows is set, so the button lands on the line just below the last table.
        CreateNewTableButton();

        TablesView.Movable.ApplyBoundChildRectToSelf();
        // The count includes one extra line, as for the new-table button. Example: a viewport 300
        // high gives MinimumRows = 10; 8 tables give 9 < 10, so dragging is locked and moves are
        // reset, while 9 tables leave it draggable.
        TablesView.Lock = Rows + 1 < MinimumRows();
        if (TablesView.Lock) {
            TablesView.ResetMoves();
        }
    }

    /// <summary>
    /// Moves the stripe container vertically to the top of the scrolled content, keeping its x, so
    /// the stripes scroll with the rows.
    /// </summary>
    private void OnTableMove(bool _Instant, bool _Scrolled = false) {
        if (m_TablesBackground.IsNotNULL()) {
            m_TablesBackground.Offset = new Vector2(
                m_TablesBackground.Offset.x,
                TablesView.Movable.Rect.yMin
            );
        }
    }

    #endregion


    #region Methods
    //Buttons
    protected UISelectButtonHover CreateFilterButton(UINode _Node,
        string _ID, Rect _Rect, string _Caption,
        List<string> _States, int _CurrentState, Action<int> _OnChangeState) {
        // Draw layers are created in order: a padded back image, a pattern, the select button and
        // a frame on top. The decorative images ignore events, so clicks reach the button even
        // though the frame covers it.
        UIStyle backStyle = UIRender.GetStyle("table_grid_button_single");
        UIImage back = UIImage.Create(_Node, _ID + "_back", backStyle.AddPaddingToRect(_Rect, UIStyleStateType.Normal), backStyle, false);
        back.IgnoreEvents = true;

        UIImage pattern = UIImage.Create(_Node, _ID + "_pattern", _Rect, UIRender.GetStyle("table_grid_header_bg_pattern_hd"), false);
        pattern.IgnoreEvents = true;

        UISelectButtonHover result = UISelectButtonHover.Create(
            _Node,
            _ID + "_button",
            _Rect,
            _Caption,
            _States.Select(x => Language.Get(x)).ToList(),
            _CurrentState,
            UIRender.GetStyle("table_grid_button_single_label"),
            _OnChangeState,
            UIButtonHoverModificator.BelowTextAppearingEffect
        );

        UIStyle frameStyle = UIRender.GetStyle("table_grid_button_frame");
        UIImage frame = UIImage.Create(_Node, _ID + "_frame", frameStyle.AddPaddingToRect(_Rect, UIStyleStateType.Normal), frameStyle, false);
        frame.IgnoreEvents = true;

        return result;
    }

    /// <summary>
    /// Registers one sort button per column; later calls for the same column are ignored. Clicking
    /// the same column again flips InvertedSorting, while clicking another column keeps the current
    /// direction.
    /// </summary>
    protected void AddSortColumn(int _ColumnNum, Comparison<TableInfo> _Func) {
        if (m_SortButtons.ContainsKey(_ColumnNum))
            return;
        Rect buttonRect = ColumnRect(_ColumnNum);
        m_SortButtons[_ColumnNum] = UIButton.Create(Header, string.Format("button_{0}", _ColumnNum), buttonRect, string.Empty, UIRender.GetStyle("table_grid_column_button"),
                () => {
                    if (m_SortColumn == _ColumnNum) {
                        InvertedSorting = !InvertedSorting;
                    }

                    m_SortColumn = _ColumnNum;
                    SortTable(_Func);
                });

        // The arrow holder sits 9 px inside the button's right edge, at its vertical center. Every
        // holder gets the same name.
        UINode arrowHolder = UINode.Create(Header, "sort_arrow_players_holder", new Rect(buttonRect.xMax - 7f - 2f, buttonRect.center.y, 0f, 0f), false);
        m_SortArrows[_ColumnNum] = UIImage.Create(arrowHolder, "sort_arrow_players", new Rect(0f, 0f, 0f, 0f), UIRender.GetStyle("table_grid_column_button_arrow"), false);
    }

    protected void SortTableDefault() {
        Controller.SortTables(null);
    }

    /// <summary>
    /// A missing column or comparison falls back to the default order. Otherwise the chosen button
    /// and arrow are highlighted, all others are reset, and every arrow is turned 180 degrees when
    /// the sort is inverted.
    /// </summary>
    private void SortTable(Comparison<TableInfo> _Func) {
        if (m_SortColumn < 0 || _Func == null) {
            SortTableDefault();
            return;
        }

        foreach (KeyValuePair<int, UIButton> kvp in m_SortButtons) {
            kvp.Value.State = (kvp.Key == m_SortColumn ? UIStyleStateType.Selected : UIStyleStateType.Normal);
        }
        foreach (KeyValuePair<int, UIImage> kvp in m_SortArrows) {
            kvp.Value.State = (kvp.Key == m_SortColumn ? UIStyleStateType.Selected : UIStyleStateType.Normal);
            kvp.Value.transform.localRotation = Quaternion.Euler(0f, 0f, InvertedSorting ? 180 : 0);
        }

        Controller.SortTables(_Func);
    }

    /// <summary>
    /// Columns have equal widths. Example: a width of 800 with 4 columns gives column 2 an offset
    /// of 800 * 2 / 4 = 400. Column == Length is accepted and gives the right edge, which
    /// ColumnRect needs for its last column. Values out of range only log a warning and are still
    /// computed.
    /// </summary>
    public float ColumnOffset(int _Column) {
        if (_Column > Columns.Length || _Column < 0)
            Print.LogWarning("Incorrect column: " + _Column);
        return RectInLCS.width * ((float)_Column / (float)(Columns.Length));
    }

    /// <summary>
    /// Spans the header strip between the two header lines. Example: a header height of 66,
    /// HEADER_SPLIT of 20 and a line height of 2 give y from 47 to 66.
    /// </summary>
    public Rect ColumnRect(int _Column) {
        return Rect.MinMaxRect(ColumnOffset(_Column),
                               Header.RectInLCS.height - HEADER_SPLIT + LineStyle.SpriteSize.height - 1f,
                               ColumnOffset(_Column + 1),
                               Header.RectInLCS.height);
    }

    /// <summary>
    /// Rows are a fixed 30 px tall and stacked from the top: row 3 starts at y = 90.
    /// </summary>
    private Rect RowRect(int _Row) {
        return new Rect(0, 30 * (_Row), TablesViewRect.width, 30);
    }

    protected void SelectRow(UIBaseTableGridRow _Row) {
        if (_Row.IsNULL()) {
            Print.LogError("_Row shouldn't be null");
            return;
        }
        Controller.SelectTable(_Row.TableInfo, false);
    }

    /// <summary>
    /// The number of 30 px lines needed to cover the viewport, rounded up. Example: a height of 235
    /// gives 7.83, which rounds up to 8.
    /// </summary>
    private int MinimumRows() {
        return Mathf.CeilToInt(TablesViewRect.height / 30f);
    }

    /// <summary>
    /// Called on every CreateTables. The old button is removed first, so buttons never stack up,
    /// and the button simply vanishes when private tables are not offered.
    /// </summary>
    private void CreateNewTableButton() {
        if (m_NewTableButton.IsNotNULL()) {
            m_NewTableButton.Remove();
        }

        if (!Controller.ShowCreatePrivateTables) {
            return;
        }

        m_NewTableButton = UINode.Create(
            TablesView.Movable,
            "new_table_button_holder",
            RowRect(Rows),
            false
        );

        string text = Language.Get("TABLE_GRID_NEW_TABLE");
        UIStyle textStyle = UIRender.GetStyle("table_grid_new_table_label_hd");

        float textWidth = textStyle.CalcWidth(text);
        float iconWidth = 42f;
        float textOffset = 31f;

        // The button width is label plus icon plus 31 px of extra room, centered on the row and
        // inset 2 px at the top and bottom.
        float width = textWidth + textOffset + iconWidth;

        Rect buttonHolderRect = m_NewTableButton.RectInLCS;

        buttonHolderRect.x += (buttonHolderRect.width - width) / 2;
        buttonHolderRect.width = width;

        buttonHolderRect.y += 2;
        buttonHolderRect.height -= 4;

        UIButton button = UIButton.Create(
            m_NewTableButton,
            "new_table_button",
            buttonHolderRect,
            string.Empty,
            UIRender.GetStyle("table_grid_new_table_button_hd"),
            Controller.CreatePrivateTable,
            UIButtonHoverModificator.AppearingEffect
        );

        UIText.Create(
            button,
            "new_table_label",
            new Rect(iconWidth, 0, textWidth, button.RectInLCS.height),
            text,
            textStyle
        );

        UIImage.Create(
            button,
            "new_table_icon",
            new Rect(0f, 0f, iconWidth, button.RectInLCS.height),
            UIRender.GetStyle("table_grid_new_table_icon_hd"),
            false
        );

        // Adds a stripe for the button's line, then refits the content bounds so the button can be
        // scrolled into view.
        BackgroundRows++;

        TablesView.Movable.ApplyBoundChildRectToSelf();
    }

    /// <summary>
    /// Stacks three full-size layers (main, gradient, pattern) for the header and footer.
    /// </summary>
    private void CreateBackground(UINode _Group) {
        UIImage.Create(_Group, "background_main", _Group.RectInLCS, UIRender.GetStyle("table_grid_header_bg_main_hd"), false);
        UIImage.Create(_Group, "background_gradient", _Group.RectInLCS, UIRender.GetStyle("table_grid_header_bg_gradient_hd"), false);
        UIImage.Create(_Group, "background_pattern", _Group.RectInLCS, UIRender.GetStyle("table_grid_header_bg_pattern_hd"), false);
    }

    /// <summary>
    /// Gives null when the item found is not a grid row.
    /// </summary>
    private UIBaseTableGridRow GetTableRow(long _RequestID, TableInfo _Table, bool _CheckID) {
        return GetTableItem(_RequestID, _Table, _CheckID) as UIBaseTableGridRow;
    }

    #endregion
}
