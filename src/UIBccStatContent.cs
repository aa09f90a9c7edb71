/*
 * Builds a statistics panel and keeps it in step with stat updates. The panel has a header with an
 * auto-show checkbox, a logo and min/max bet text, then a line, the big-road grid across the full
 * width, three smaller road grids stacked on the left half and a bead plate on the right. Below
 * them sit a footer summary, a future box and a games-count label with an arrow above the big
 * road's last column. Create stores the table and stat, subscribes to
 * EventSink.BaccaratStatUpdated and builds every widget in CreateBody. From then on
 * BaccaratStatUpdated pushes each new BaccaratStatInfo into every child widget. Update moves the
 * games-count label each frame because it tracks a world position inside the big road, and
 * OnDestroy unsubscribes.
 */
using UnityEngine;



public class UIBccStatContent : UINode
{
    /// <summary>
    /// Horizontal inset applied on both sides, so each inset rect's width subtracts it twice; with
    /// a 900-wide panel the big road spans x 30 to 870.
    /// </summary>
    private const int RIGHT_LEFT_MARGIN = 30;

    private Baccarat m_Table;
    private BaccaratStatInfo m_StatInfo;
    private UINode m_AutoShowContainer;
    private UINode m_BigRoadContent;
    private UINode m_BigEyeBoyContent;
    private UINode m_SmallRoadContent;
    private UINode m_CockoroachPigContent;
    private UINode m_BeadPlateContent;
    private UIBccStat m_UIBigRoadStat;
    private UIBccStat m_UIBigEyeBoyStat;
    private UIBccStat m_UISmallRoardStat;
    private UIBccStat m_UICockoroachPigStat;
    private UIBccStat m_UIBeadPlateStat;
    private UIBccMinStat m_UIBccMinStat;
    private UINode m_GamesCountNode;
    private UINode m_ClipNode;
    /// <summary>
    /// Rect the clip node got when first created; CreateGamesCount and SetGamesCountPosition
    /// reassign it each time so the clip node keeps that rect while the label inside it moves.
    /// </summary>
    private Rect m_ClipNodeRect;
    private UIStyle m_ArrowStyle;
    private UINode m_CheckboxOn;
    private UINode m_CheckboxOff;
    /// <summary>
    /// Computed in CreateBody from the bead plate and footer rects and handed to UIBccStatFuture.
    /// </summary>
    private Rect m_FutureRect;
    private UIBccStatFuture m_BccStatFuture;

    /// <summary>
    /// Cached label text and its measured size; SetGamesCountPosition recomputes them only when the
    /// text is empty or the count differs from m_PrevGamesCount, so per-frame positioning avoids
    /// re-measuring.
    /// </summary>
    private string m_GamesCount = string.Empty;
    private float m_GamesCountWidth;
    private float m_GamesCountHeight;
    private int m_PrevGamesCount;
    private UIText m_GamesCountText;

    public UIBccStatContent()
    {

    }

    /// <summary>
    /// UITools.CreateObject adds the component under _Group with _ID, then the instance Create
    /// builds the whole panel before it is returned.
    /// </summary>
    public static UIBccStatContent Create(UINode _Group, string _ID, Rect _Rect, Baccarat _Table, BaccaratStatInfo _StatInfo)
    {
        UIBccStatContent _PatternMaker = UITools.CreateObject<UIBccStatContent>(_Group, _ID);
        _PatternMaker.Create(_Rect, _Table, _StatInfo);
        return _PatternMaker;
    }


    #region general_behaviour functions
    /// <summary>
    /// Read from m_Table.Settings in Create; every change goes through ToggleCheckbox, which writes
    /// it back to the settings.
    /// </summary>
    public bool AutoShowEnabled { get; set; }

    /// <summary>
    /// Table, stat and arrow style must be set before CreateBody, which reads all three.
    /// AutoShowEnabled must also be read first, because CreateHeader calls ToggleCheckbox, which
    /// would otherwise write the property's default false into the table settings.
    /// </summary>
    public void Create(Rect _Rect, Baccarat _Table, BaccaratStatInfo _StatInfo)
    {
        base.Create(_Rect);

        m_Table = _Table;
        m_StatInfo = _StatInfo;

        m_ArrowStyle = UIRender.GetStyle("bccstat_games_count_arrow");


        // Removed again in OnDestroy.
        EventSink.BaccaratStatUpdated += BaccaratStatUpdated;
        AutoShowEnabled = m_Table.Settings.AutoShowStatEnabled;
        CreateBody();
    }

    /// <summary>
    /// Only swaps the references and redraws nothing; the widgets take the new stat on the next
    /// BaccaratStatUpdated call, such as the null-argument one from OnEnable.
    /// </summary>
    public void UpdateTable(Baccarat _Table, BaccaratStatInfo _StatInfo)
    {
        m_Table = _Table;
        m_StatInfo = _StatInfo;
    }

    void BaccaratStatUpdated(BaccaratStatUpdatedEventArgs _Args = null)
    {
        // OnEnable calls this with null args. That refresh skips CheckEvent and redraws from the
        // current m_StatInfo.
        if (_Args != null && !m_Table.CheckEvent(_Args))
        {
            return;
        }

        // Events that pass CheckEvent replace the stored stat, so SetGamesCount, GetGamesCount and
        // later null-argument refreshes read the latest one.
        var _Stat = _Args != null ? _Args.Stat : m_StatInfo;

        m_StatInfo = _Stat;

        // Each widget exists only after CreateBody, so a call made before then skips it through
        // these guards.
        if (m_UIBigRoadStat.IsNotNULL())
        {
            m_UIBigRoadStat.UpdateStat(_Stat.BigRoad);
        }

        if (m_UIBeadPlateStat.IsNotNULL())
        {
            m_UIBeadPlateStat.UpdateStat(_Stat.BeadPlate);
        }

        if (m_UIBigEyeBoyStat.IsNotNULL())
        {
            m_UIBigEyeBoyStat.UpdateStat(_Stat.BigEyeBoy);
        }

        if (m_UISmallRoardStat.IsNotNULL())
        {
            m_UISmallRoardStat.UpdateStat(_Stat.SmallRoad);
        }

        if (m_UICockoroachPigStat.IsNotNULL())
        {
            m_UICockoroachPigStat.UpdateStat(_Stat.CockroachPig);
        }

        if (m_UIBccMinStat.IsNotNULL())
        {
            m_UIBccMinStat.UpdateValues(_Stat);
        }

        // Guarded on the text rather than the node because SetGamesCount writes to
        // m_GamesCountText once the count is at least one.
        if (m_GamesCountText.IsNotNULL())
        {
            SetGamesCount();
        }

        if (m_BccStatFuture.IsNotNULL())
        {
            m_BccStatFuture.CreateOrUpdateFuture(_Stat);
        }
    }

    void CreateBody()
    {
        // Each grid is six cells tall, measured from the cell sprite's width; a 20 px sprite makes
        // the big road and bead plate 120 high.
        float _BigRoadHeight = UIRender.GetStyle("bcc_table_pattern").SpriteSize.width * 6.0f;
        float _EyeBoySmallCockHeight = UIRender.GetStyle("bccstat_pwin_v2_small").SpriteSize.width * 6.0f;

        // Header band at y 20, 45 high; the zero-height line rect at y 85 is where the big road
        // starts. The left column is half the width minus both margins: with width 900 it is 390
        // wide from x 30, so the bead plate starts at 420, is 450 wide and ends at 870, the big
        // road's right edge.
        Rect _Line1Rect = new Rect(0, 20, Rect.width , 45);
        Rect _Line2Rect = new Rect(RIGHT_LEFT_MARGIN, _Line1Rect.y + _Line1Rect.height + 20, Rect.width - RIGHT_LEFT_MARGIN * 2, 0);
        Rect _BigRoadRect = new Rect(RIGHT_LEFT_MARGIN, _Line2Rect.y + _Line2Rect.height, Rect.width - RIGHT_LEFT_MARGIN * 2, _BigRoadHeight);
        // Zero height, so the three small roads follow directly under the big road, each one
        // row-height below the previous.
        Rect _BigRoadSmallRoadSeparatorLineRect = new Rect(RIGHT_LEFT_MARGIN, _BigRoadRect.y + _BigRoadRect.height, Rect.width - RIGHT_LEFT_MARGIN * 2, 0);
        Rect _BigEyeRect = new Rect(RIGHT_LEFT_MARGIN, _BigRoadSmallRoadSeparatorLineRect.y + _BigRoadSmallRoadSeparatorLineRect.height,
                                    Rect.width * 0.5f - RIGHT_LEFT_MARGIN * 2, _EyeBoySmallCockHeight);
        Rect _SmallRoadRect = new Rect(RIGHT_LEFT_MARGIN, _BigEyeRect.y + _BigEyeRect.height,
                                       Rect.width * 0.5f - RIGHT_LEFT_MARGIN * 2, _EyeBoySmallCockHeight);
        Rect _CockoroachPigRect = new Rect(RIGHT_LEFT_MARGIN, _SmallRoadRect.y + _SmallRoadRect.height,
                                           Rect.width * 0.5f - RIGHT_LEFT_MARGIN * 2, _EyeBoySmallCockHeight);
        // Zero-width divider; the bead plate begins at its x and takes the big road's height.
        Rect _BigRoadSmallRoadVerticalSeparatorLineRect = new Rect(_SmallRoadRect.x + _SmallRoadRect.width,
                                                                   _BigRoadSmallRoadSeparatorLineRect.y + _BigRoadSmallRoadSeparatorLineRect.height, 0, _BigRoadHeight);
        Rect _BeadPlateRect = new Rect(_BigRoadSmallRoadVerticalSeparatorLineRect.x + _BigRoadSmallRoadVerticalSeparatorLineRect.width,
                                       _BigRoadSmallRoadSeparatorLineRect.y + _BigRoadSmallRoadSeparatorLineRect.height,
                                       Rect.width * 0.5f - _BigRoadSmallRoadVerticalSeparatorLineRect.width, _BigRoadHeight);
        // Footer fills the bottom 150 px of the panel, independent of the road rects above it.
        Rect _FooterRect = new Rect(30,
                                   Rect.height - 150,
                                   Rect.width - 25 - 100, 150);

        // A 55×105 box whose right edge meets the bead plate's right edge, 7 px below the footer
        // top; with the numbers above it starts at x 815.
        m_FutureRect = new Rect(_BeadPlateRect.x + _BeadPlateRect.width - 55, _FooterRect.y + 7, 55, 105);

        CreateLine(_Line2Rect);

        CreateHeader(_Line1Rect);

        var _BigRoadStat = m_StatInfo.BigRoad;

        m_BigRoadContent = UINode.Create(this, "bigroad_content", _BigRoadRect, false);
        // Null sits where the bead plate passes its twin styles. Clipping is enabled on this stat
        // widget itself, while the other roads enable it on their container node.
        m_UIBigRoadStat = UIBccStat.Create(m_BigRoadContent, "bcc_stat", m_BigRoadContent.RectInLCS, _BigRoadStat, BaccaratStatInfo.StatType.BigRoad,
                                            UIRender.GetStyle("bcc_table_pattern"),
                                            UIRender.GetStyle("bccstat_pwin_v1"), UIRender.GetStyle("bccstat_bwin_v1"), null,
                                            UIRender.GetStyle("bccstat_pwin_pp_v1"), UIRender.GetStyle("bccstat_pwin_bp_v1"), UIRender.GetStyle("bccstat_pwin_pp_bp_v1"),
                                            UIRender.GetStyle("bccstat_bwin_pp_v1"), UIRender.GetStyle("bccstat_bwin_bp_v1"), UIRender.GetStyle("bccstat_bwin_pp_bp_v1"),
                                            null, null, null);
        m_UIBigRoadStat.EnableAttribute(UIAttributeClipping.ID, true);

        var _BigEyeBoyStat = m_StatInfo.BigEyeBoy;

        m_BigEyeBoyContent = UINode.Create(this, "bigeyeBoy_content", _BigEyeRect, false);
        m_BigEyeBoyContent.EnableAttribute(UIAttributeClipping.ID, true);

        // The three smaller roads share the small table pattern and pass only a pwin and a bwin
        // style, differing by their v1, v2 or v3 sprite set.
        m_UIBigEyeBoyStat = UIBccStat.Create(m_BigEyeBoyContent, "bcc_stat", m_BigEyeBoyContent.RectInLCS, _BigEyeBoyStat, BaccaratStatInfo.StatType.BigEyeBoy,
                                              UIRender.GetStyle("bcc_table_pattern_small"), UIRender.GetStyle("bccstat_pwin_v1_small"), UIRender.GetStyle("bccstat_bwin_v1_small"), null,
                                              null, null, null,
                                              null, null, null,
                                              null, null, null);

        var _SmallRoadStat = m_StatInfo.SmallRoad;

        m_SmallRoadContent = UINode.Create(this, "small_road_content", _SmallRoadRect, false);
        m_SmallRoadContent.EnableAttribute(UIAttributeClipping.ID, true);
        m_UISmallRoardStat = UIBccStat.Create(m_SmallRoadContent, "bcc_stat", m_SmallRoadContent.RectInLCS, _SmallRoadStat, BaccaratStatInfo.StatType.SmallRoad,
                                              UIRender.GetStyle("bcc_table_pattern_small"), UIRender.GetStyle("bccstat_pwin_v2_small"), UIRender.GetStyle("bccstat_bwin_v2_small"), null,
                                              null, null, null,
                                              null, null, null,
                                              null, null, null);


        var _CockoroachPigStat = m_StatInfo.CockroachPig;

        m_CockoroachPigContent = UINode.Create(this, "cockoroachpig_content", _CockoroachPigRect, false);
        m_CockoroachPigContent.EnableAttribute(UIAttributeClipping.ID, true);
        m_UICockoroachPigStat = UIBccStat.Create(m_CockoroachPigContent, "bcc_stat", m_CockoroachPigContent.RectInLCS, _CockoroachPigStat, BaccaratStatInfo.StatType.CockoroachPig,
                                                 UIRender.GetStyle("bcc_table_pattern_small"), UIRender.GetStyle("bccstat_pwin_v3_small"), UIRender.GetStyle("bccstat_bwin_v3_small"), null,
                                                 null, null, null,
                                                 null, null, null,
                                                 null, null, null);


        var _BeadPlateStat = m_StatInfo.BeadPlate;
        m_BeadPlateContent = UINode.Create(this, "beadplate_content", _BeadPlateRect, false);
        m_BeadPlateContent.EnableAttribute(UIAttributeClipping.ID, true);
        // Only the bead plate gets every style slot filled, including the twin ones, plus a
        // trailing -1 argument the other roads omit.
        m_UIBeadPlateStat = UIBccStat.Create(m_BeadPlateContent, "bcc_stat", m_BeadPlateContent.RectInLCS, _BeadPlateStat, BaccaratStatInfo.StatType.BeadPlate,
                                          UIRender.GetStyle("bcc_table_pattern"),
                                          UIRender.GetStyle("bccstat_pwin_v2"), UIRender.GetStyle("bccstat_bwin_v2"), UIRender.GetStyle("bccstat_twin_v2"),
                                          UIRender.GetStyle("bccstat_pwin_pp_v2"), UIRender.GetStyle("bccstat_pwin_bp_v2"), UIRender.GetStyle("bccstat_pwin_pp_bp_v2"),
                                          UIRender.GetStyle("bccstat_bwin_pp_v2"), UIRender.GetStyle("bccstat_bwin_bp_v2"), UIRender.GetStyle("bccstat_bwin_pp_bp_v2"),
                                          UIRender.GetStyle("bccstat_twin_pp_v2"), UIRender.GetStyle("bccstat_twin_bp_v2"), UIRender.GetStyle("bccstat_twin_pp_bp_v2"), -1);

        // Needs m_UIBigRoadStat because it reads LastColumnNode; if the big road has no column yet
        // nothing is built, and Update retries through SetGamesCountPosition.
        CreateGamesCount();

        CreateFooter(_FooterRect);

        // Created last from m_FutureRect; the stat handler refreshes it afterwards.
        m_BccStatFuture = UIBccStatFuture.Create(this, "bcc_stst_future", m_FutureRect, m_StatInfo);
    }

    /// <summary>
    /// The count is wrapped in a font tag and passed, after a grey color string, into the localized
    /// BACCARAT_GAME_NUMBER template.
    /// </summary>
    string GetGamesCount()
    {
        string GREY_COLOR = "#808080FF";
        string _GameCount = Utility.StringFormat("<font color=#2EE0F0FF>{0}</font>", m_StatInfo.GamesCount);
        return Utility.StringFormat(Language.Get("BACCARAT_GAME_NUMBER"), GREY_COLOR, _GameCount);
    }

    /// <summary>
    /// Builds the games-count label once: a clipping node above the big road, a child node, the
    /// text and an arrow centered under it. It does nothing until the big road has a last column,
    /// or once the node exists.
    /// </summary>
    void CreateGamesCount()
    {
        if (m_UIBigRoadStat.LastColumnNode.IsNotNULL() && m_GamesCountNode.IsNULL())
        {
            string _GamesCount = GetGamesCount();
            UIStyle _GamesCountStyle = UIRender.GetStyle("bcc_stat_game_number");
            float _GamesCountWidth = _GamesCountStyle.CalcWidth(_GamesCount);
            float _GamesCountHeight = _GamesCountStyle.CalcHeight(_GamesCount, _GamesCountWidth, true);


            if (m_ClipNode.IsNULL())
            {
                // Spans the big road plus 20 px on each side at y 50; a big road at x 30 that is
                // 840 wide gives x 10 to 890, tall enough for text, arrow and 10 px.
                m_ClipNode = UINode.Create(this, "clip_node", new Rect(m_BigRoadContent.Rect.x - 20, 50, m_BigRoadContent.Rect.width + 40, _GamesCountHeight + m_ArrowStyle.SpriteSize.height + 10), false);
                m_ClipNodeRect = m_ClipNode.Rect;
                m_ClipNode.EnableAttribute(UIAttributeClipping.ID, true);
            }
            m_ClipNode.Rect = m_ClipNodeRect;
            if (m_GamesCountNode .IsNULL())
            {
                // Must be assigned before SetGamesCountPosition below: that method calls back into
                // this one, and the non-null node is what stops the recursion.
                m_GamesCountNode = UINode.Create(m_ClipNode, "node", new Rect(0, 0, 0, 0), false);
            }

            SetGamesCountPosition();

            Rect _GamesCountRect = new Rect(0, 4, _GamesCountWidth, _GamesCountHeight);

            // Text and arrow are created once; later refreshes only change the text and its rect
            // in SetGamesCount.
            if (m_GamesCountText.IsNULL())
            {

                m_GamesCountText = UIText.Create(m_GamesCountNode, "game_number", _GamesCountRect, _GamesCount, _GamesCountStyle, false);
                // Centers the arrow 2 px under the text: text 100 wide and arrow 16 wide give x
                // 42.
                Rect _ArrowRect = new Rect(-m_ArrowStyle.SpriteSize.width * 0.5f + _GamesCountWidth * 0.5f, _GamesCountRect.y + _GamesCountRect.height + 2, m_ArrowStyle.SpriteSize.width, m_ArrowStyle.SpriteSize.height);

                UIImage.Create(m_GamesCountNode, "arrow", _ArrowRect, m_ArrowStyle, false);
            }
        }
    }

    /// <summary>
    /// Hides the label node when the count is zero or less and stops there; otherwise re-measures
    /// the new text, moves the node and resizes the text.
    /// </summary>
    void SetGamesCount()
    {
        if (m_GamesCountNode.IsNotNULL())
        {
            m_GamesCountNode.gameObject.SetActive(m_StatInfo.GamesCount > 0);
        }

        if (m_StatInfo.GamesCount < 1)
        {
            return;
        }

        string _GamesCount = GetGamesCount();
        UIStyle _GamesCountStyle = UIRender.GetStyle("bcc_stat_game_number");
        float _GamesCountWidth = _GamesCountStyle.CalcWidth(_GamesCount);
        float _GamesCountHeight = _GamesCountStyle.CalcHeight(_GamesCount, _GamesCountWidth, true);

        SetGamesCountPosition();

        Rect _GamesCountRect = new Rect(0, 4, _GamesCountWidth, _GamesCountHeight);
        m_GamesCountText.Rect = _GamesCountRect;
        m_GamesCountText.Text = _GamesCount;
    }

    /// <summary>
    /// Runs every frame from Update, so the label follows the big road's last column as it grows.
    /// It first lets CreateGamesCount finish a late build, then returns while the big road, node or
    /// last column is missing.
    /// </summary>
    void SetGamesCountPosition()
    {
        CreateGamesCount();
        if (m_UIBigRoadStat.IsNULL() || m_GamesCountNode.IsNULL() || m_UIBigRoadStat.LastColumnNode.IsNULL())
        {
            return;
        }

        if (string.IsNullOrEmpty(m_GamesCount) || m_PrevGamesCount != m_StatInfo.GamesCount)
        {
            m_GamesCount = GetGamesCount();
            UIStyle _GamesCountStyle = UIRender.GetStyle("bcc_stat_game_number");
            m_GamesCountWidth = _GamesCountStyle.CalcWidth(m_GamesCount);
            m_GamesCountHeight = _GamesCountStyle.CalcHeight(m_GamesCount, m_GamesCountWidth, true);
        }

        m_PrevGamesCount = m_StatInfo.GamesCount;

        // Horizontal span comes from the last column and the vertical start from the first node,
        // so the label stays above the grid's top row whichever column it marks.
        var _ColumnRect = new Rect(m_UIBigRoadStat.LastColumnNode.RectInWCS.x, m_UIBigRoadStat.FirstNode.RectInWCS.y, m_UIBigRoadStat.LastColumnNode.RectInWCS.width, m_UIBigRoadStat.LastColumnNode.RectInWCS.height);

        // Set in world coordinates: centered over the column and raised by the label height plus
        // 15, with 25 added to the height for the arrow. A 20-wide column at x 500 with a 100-wide
        // label gives x 460.
        m_GamesCountNode.RectInWCS = new Rect(_ColumnRect.x - m_GamesCountWidth * 0.5f + _ColumnRect.width * 0.5f, _ColumnRect.y - m_GamesCountHeight - 15f, m_GamesCountWidth, m_GamesCountHeight + 25);
        // Reapplies the stored rect so moving the child never changes the clipping area.
        m_ClipNode.Rect = m_ClipNodeRect;
    }

    /// <summary>
    /// Left half holds the label and a checkbox made of two overlapping buttons, only one of them
    /// active, under a transparent button covering the whole half that also toggles. The logo sits
    /// at the centre, and the right side shows min/max bets from the table category.
    /// </summary>
    void CreateHeader(Rect _Rect)
    {
        string _AutoShowText = Language.Get("BACCARAT_AUTOSHOW");
        UIStyle _AutoShowStyle = UIRender.GetStyle("bcc_stat_autoshow");
        float _AutoShowWidth = _AutoShowStyle.CalcWidth(_AutoShowText);
        float _AutoShowHeihgt = _AutoShowStyle.CalcHeight(_AutoShowText, _AutoShowWidth, true);

        m_AutoShowContainer = UINode.Create(this, "auto_show_container", new Rect(RIGHT_LEFT_MARGIN, _Rect.y, Rect.width * 0.5f, _AutoShowHeihgt), false);

        UIStyle _StyleOff = UIRender.GetStyle("bcc_checkbox_off");
        UIStyle _StyleOn = UIRender.GetStyle("bcc_checkbox_on");

        var _TextRect = new Rect(0, 0, _AutoShowWidth, _AutoShowHeihgt);
        var _Text = UIText.Create(m_AutoShowContainer, "auto_hide_node", _TextRect, _AutoShowText, _AutoShowStyle, false);
        // Sits 5 px right of the label with its bottom level with the label's bottom: a 30 px
        // sprite beside 20 px text lands at y -10.
        var _CheckboxRect = new Rect(_Text.Rect.x + _TextRect.width + 5, - (_StyleOff.SpriteSize.height - _AutoShowHeihgt) + _Text.Rect.y, _StyleOff.SpriteSize.width, _StyleOff.SpriteSize.height);

        m_CheckboxOff = UIButton.Create(m_AutoShowContainer, "checkbox_off", _CheckboxRect, string.Empty,
                                        _StyleOff, OnCheckboxOffClicked);

        m_CheckboxOn = UIButton.Create(m_AutoShowContainer, "checkbox_on", _CheckboxRect, string.Empty,
                                       _StyleOn, OnCheckboxOnClicked);

        m_AutoShowContainer.TouchOffset = new RectOffs(0, 0, 10, 10);

        // Reaches 10 px above and below the label, so taps near the text also toggle.
        UIButton.Create(m_AutoShowContainer, "button", new Rect(0, -10, Rect.width * 0.5f, _AutoShowHeihgt + 20), string.Empty, UIStyle.none, delegate
        {
            AutoShowEnabled = !AutoShowEnabled;
            ToggleCheckbox();
        });

        // Shows the checkbox that matches the value read in Create.
        ToggleCheckbox();



        UIStyle _LogoStyle = UIRender.GetStyle("bcc_stat_logo");

        // Centered horizontally and lifted by a quarter of its own height above the header top.
        UIImage.Create(this, "logo", new Rect(Rect.width * 0.5f - _LogoStyle.SpriteSize.width * 0.5f, -_LogoStyle.SpriteSize.height * 0.25f + _Rect.y, _LogoStyle.SpriteSize.width, _LogoStyle.SpriteSize.height), _LogoStyle, false);

        // Requires the session table to be a BaccaratTableInfo; the cast result is used without a
        // check.
        BaccaratTableInfo _Table = m_Table.Session.Table as BaccaratTableInfo;
        Bets _Bets = _Table.Category.Bets;

        string _Max = Utility.ToDisplayCurrencyString(_Bets.Max, true, false,true, true, false);
        string _Min = Utility.ToDisplayCurrencyString(_Bets.Min, true, false, true, true, false);

        string _MaxValue = Utility.StringFormat("<font color='#2EE0F0FF'>{0}</font>", _Max);
        string _MinValue = Utility.StringFormat("<font color='#2EE0F0FF'>{0}</font>", _Min);
        string GREY_COLOR = "#808080FF";
        string _MinMax = Utility.StringFormat(Language.Get("BACCARAT_STAT_MIN_MAX"), GREY_COLOR, _MinValue, GREY_COLOR, _MaxValue);
        UIStyle _MinMaxStyle = UIRender.GetStyle("bcc_stat_min_max");
        float _MinMaxWidth = _MinMaxStyle.CalcWidth(_MinMax);
        float _MinMaxHeight = _MinMaxStyle.CalcHeight(_MinMax, _MinMaxWidth, true);

        // Right-aligned, its right edge RIGHT_LEFT_MARGIN from the panel edge.
        UIText.Create(this, "max_min", new Rect(Rect.width - _MinMaxWidth - RIGHT_LEFT_MARGIN, _Rect.y, _MinMaxWidth, _MinMaxHeight), _MinMax, _MinMaxStyle, false);
    }

    /// <summary>
    /// The one place that shows one checkbox, hides the other and persists the value to
    /// m_Table.Settings.
    /// </summary>
    void ToggleCheckbox()
    {
        m_CheckboxOn.gameObject.SetActive(AutoShowEnabled);
        m_CheckboxOff.gameObject.SetActive(!AutoShowEnabled);
        m_Table.Settings.AutoShowStatEnabled = AutoShowEnabled;
    }

    /// <summary>
    /// Clicking the visible on box turns auto-show off; OnCheckboxOffClicked does the opposite.
    /// </summary>
    void OnCheckboxOnClicked()
    {
        AutoShowEnabled = false;
        ToggleCheckbox();
    }

    void OnCheckboxOffClicked()
    {
        AutoShowEnabled = true;
        ToggleCheckbox();
    }


    void CreateLine(Rect _Rect)
    {
        UIImage.Create(this, "upline", _Rect, UIRender.GetStyle("bcc_line"), false);
    }

    void CreateFooter(Rect _Rect)
    {
        // The footer summary takes the v2 pwin, bwin and twin styles plus two pair variants.
        m_UIBccMinStat = UIBccMinStat.Create(this, "bcc_min_stat", _Rect, m_StatInfo,
                                UIRender.GetStyle("bccstat_pwin_v2"), UIRender.GetStyle("bccstat_bwin_v2"), UIRender.GetStyle("bccstat_twin_v2"),
                                UIRender.GetStyle("bccstat_pwin_pp_v2"), UIRender.GetStyle("bccstat_bwin_bp_v2"));

    }

    /// <summary>
    /// Moves the games-count label each frame and shows the auto-show controls only when a session
    /// exists and is not spectating.
    /// </summary>
    void Update()
    {
        SetGamesCountPosition();
        m_AutoShowContainer.gameObject.SetActive(!m_Table.Session.IsNULL() && !m_Table.Session.Spectate);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Unsubscribing keeps the event from calling into this destroyed component.
        EventSink.BaccaratStatUpdated -= BaccaratStatUpdated;
    }

    /// <summary>
    /// A refresh without an event, which also picks up any stat set through UpdateTable.
    /// </summary>
    void OnEnable()
    {
        BaccaratStatUpdated();
    }
    #endregion
}
