/*
 * Builds a payout table panel: a title, a buy-in and fee subtitle, then the payouts laid out in
 * columns of nine rows, each column with its own place and payout header row. Create stores the
 * prize pool, buy-in, fee and table before CreateTitle and CreatePayoutTable run, because the
 * layout properties, the column count and the cell texts all read those fields. CreatePayoutTable
 * fits the four text styles over every payout string before any column is built, so all cells
 * share one fitted size. The static GetContentSize uses the same column count, so a caller can
 * size a container before the table exists.
 */
using System;
using System.Linq;
using UnityEngine;

public class UIMTTTournamentPayoutTable : UINode
{
    const           float              ROW_HEIGHT                             = 36f;
    const           float              COL_TEXT_PADDING                       = 20f;
    const           float              PLACE_WIDTH                            = 90f;
    const           float              COL_WIDTH                              = 270f;
    const           float              TABLE_PADDING                          = 55f;
    /// <summary>
    /// Lower bound for the width from GetContentSize; a single column needs only 270 + 2 * 55 =
    /// 380, so one-column tables are widened to 490.
    /// </summary>
    const           float              CONTENT_MIN_WIDTH                      = 490f;
    const           float              CONTENT_HEIGHT                         = 540f;
    /// <summary>
    /// Data rows per column, not counting the header row; payouts fill column 0 rows 0 to 8 first,
    /// then column 1, and so on.
    /// </summary>
    const           int                ROWS_COUNT                             = 9;
    long                               m_BuyIn;
    long                               m_Fee;
    long                               m_PrizePool;
    MTTData.PayoutTable                m_PayoutTable;
    UIStyle                            m_PlacesHeaderStyle;
    UIStyle                            m_PayoutHeaderStyle;
    UIStyle                            m_PlacesStyle;
    UIStyle                            m_PayoutStyle;


    public static UIMTTTournamentPayoutTable Create(UINode _Group, string _ID, Rect _Rect, long _PrizePool, long _Buyin, long _Fee,
        MTTData.PayoutTable _PayoutTable)
    {
        var node = UITools.CreateObject<UIMTTTournamentPayoutTable>(_Group, _ID);
        node.Create(_Rect, _PrizePool, _Buyin, _Fee, _PayoutTable);
        return node;
    }


    /// <summary>
    /// Title and subtitle are inset 30 from both sides of the local rect, and the subtitle sits
    /// directly below the title at a fixed 46 height.
    /// </summary>
    Rect                               TitleRect                              => new Rect(RectInLCS.xMin + 30f, 22f, RectInLCS.width  - 60f, 46f);
    Rect                               SubtitleRect                           => new Rect(RectInLCS.xMin + 30f, TitleRect.yMax, RectInLCS.width - 60f, 46f);
    /// <summary>
    /// Recomputed on every read from the current payout count, so m_PayoutTable must be set before
    /// any layout property is used.
    /// </summary>
    int                                ColumnsCount                           => GetColumnsCount(m_PayoutTable.OrderedPayouts.Length);
    /// <summary>
    /// Never below COL_WIDTH; grows when the rect leaves more room. Example: width 1000 with 3
    /// columns gives (1000 - 110) / 3 ≈ 296.7, which is used; width 700 gives ≈ 196.7, so 270 is
    /// used instead.
    /// </summary>
    float                              ColumnWidth                            => Mathf.Max(COL_WIDTH, (RectInLCS.width - TABLE_PADDING * 2) / ColumnsCount);


    public static Vector2 GetContentSize(int _PayoutCount)
    {
        // Width is the columns at minimum width plus padding on both sides, floored at
        // CONTENT_MIN_WIDTH; height is fixed. Example: 20 payouts give 3 columns, 3 * 270 + 110 =
        // 920.
        return new Vector2(Math.Max(COL_WIDTH * GetColumnsCount(_PayoutCount) + TABLE_PADDING * 2, CONTENT_MIN_WIDTH), CONTENT_HEIGHT);
    }


    void Create(Rect _Rect, long _PrizePool, long _Buyin, long _Fee, MTTData.PayoutTable _PayoutTable)
    {
        Create(_Rect);
        m_PrizePool  = _PrizePool;
        m_BuyIn      = _Buyin;
        m_Fee        = _Fee;
        m_PayoutTable = _PayoutTable;
        CreateTitle();
        CreatePayoutTable();
    }


    static int GetColumnsCount(int _PayoutCount)
    {
        // No payouts still yields one column, so a header and nine blank rows are drawn and the
        // ColumnWidth division has a nonzero divisor.
        if (_PayoutCount == 0)
        {
            return 1;
        }

        // Ceiling division by ROWS_COUNT: 9 payouts give 1 column, 10 give 2, 18 give 2, 19 give
        // 3.
        return _PayoutCount / ROWS_COUNT + (_PayoutCount % ROWS_COUNT > 0 ? 1 : 0);
    }


    void CreateTitle()
    {
        UIText.Create(this, "title",    TitleRect,    Language.Get("TOURNAMENT_MTT_PAYOUT_TABLE"), UIRender.GetStyle("mtt_payout_table_title"));
        UIText.Create(this, "subtitle", SubtitleRect, GetSubTitlte(m_BuyIn, m_Fee),                UIRender.GetStyle("mtt_payout_table_buyin_fee"));
    }


    void CreatePayoutTable()
    {
        // Must run before any column is built, because CreateColumn hands the fitted style fields
        // to every cell.
        LoadTextStyles();
        float posX = RectInLCS.xMin + TABLE_PADDING;
        for (var i = 0; i < ColumnsCount; ++i)
        {
            // Columns sit side by side starting TABLE_PADDING in, 10 below the subtitle; the rect
            // height is 0 since each cell applies ROW_HEIGHT itself. The first and last flags
            // select corner backgrounds.
            CreateColumn(i, new Rect(posX + i * ColumnWidth, SubtitleRect.yMax + 10f, ColumnWidth, 0), i == 0, i == ColumnsCount - 1);
        }
    }


    void CreateColumn(int _ColIndex, Rect _Rect, bool _IsFirst, bool _IsLast)
    {
        var column = Create(this, "column", _Rect);
        var backs  = Create(column, "backgrounds", column.RectInLCS);
        var texts  = Create(column, "texts",       column.RectInLCS);
        backs.OptimizeStrategy = texts.OptimizeStrategy =  UIOptimizeStrategy.Parallel;

        var cellRect = new Rect(column.RectInLCS.xMin, column.RectInLCS.yMin, column.RectInLCS.width, ROW_HEIGHT);
        // Header cell: corner backgrounds appear only on the outer edge of the first and last
        // columns; every inner edge uses the middle style.
        CreateCell(backs, texts, cellRect, GetPlacesHeaderText(), GetPayoutHeaderText(), m_PlacesHeaderStyle, m_PayoutHeaderStyle,
            _IsFirst ? UIRender.GetStyle("mtt_payout_table_background_top_left") : UIRender.GetStyle("mtt_payout_table_background_middle"),
            _IsLast ? UIRender.GetStyle("mtt_payout_table_background_top_right") : UIRender.GetStyle("mtt_payout_table_background_middle"));
        // Leaves a 2-pixel gap between the header and the first data row.
        cellRect.y += ROW_HEIGHT + 2f;

        for (var row = 0; row < ROWS_COUNT; ++row)
        {
            // Row-major within a column. Example: column 1, row 4 gives index 13, the fourteenth
            // payout.
            int placeIndex = _ColIndex * ROWS_COUNT + row;
            // Indices past the array give null, which the text getters turn into empty strings, so
            // the last column is padded out to nine blank rows.
            var payout     = placeIndex < m_PayoutTable.OrderedPayouts.Length ? m_PayoutTable.OrderedPayouts[placeIndex] : null;
            // Bottom corners only on the last row of the outer columns; inner edges get a 1-pixel
            // background inset, and every row except the last gets a separator line.
            CreateCell(backs, texts, cellRect,
                       GetPlacesText(payout), GetPayoutText(payout),
                m_PlacesStyle, m_PayoutStyle, row == ROWS_COUNT - 1 && _IsFirst ? UIRender.GetStyle("mtt_payout_table_background_bottom_left") : UIRender.GetStyle("mtt_payout_table_background_middle"),
                row == ROWS_COUNT - 1 && _IsLast  ? UIRender.GetStyle("mtt_payout_table_background_bottom_right") : UIRender.GetStyle("mtt_payout_table_background_middle"),
                       _IsFirst ? 0 : 1, _IsLast ? 0 : 1, row < ROWS_COUNT - 1);
            // Data rows advance by exactly ROW_HEIGHT, with no gap unlike the header.
            cellRect.y += ROW_HEIGHT;
        }
    }


    void CreateCell(UINode _BacksNode, UINode _TextsNode, Rect _Rect, string _PlacesText, string _PayoutText, UIStyle _PlacesStyle, UIStyle _PayoutStyle, 
        UIStyle _LeftBgStyle, UIStyle _RightBgStyle, float _LeftBgPadding = 0f, float _RightBgPadding = 0f, bool _DrawBottomLine = false)
    {
        // Place text is a fixed 90 wide after a 20 margin; payout text fills the rest less 20 on
        // the right. Example: a 270-wide cell at x 0 gives place 20 to 110 and payout 110 to 250.
        var placesRect = new Rect(_Rect.xMin + COL_TEXT_PADDING, _Rect.yMin, PLACE_WIDTH, _Rect.height);
        var payoutRect = new Rect(placesRect.xMax, _Rect.yMin, _Rect.xMax - placesRect.xMax - COL_TEXT_PADDING, _Rect.height);

        // The left background starts at the cell edge plus padding, covering the text margin, and
        // ends where the place text ends; the right one runs from the payout text to the cell edge
        // minus padding.
        UIImage.Create(_BacksNode, "back_left",  new Rect(_Rect.xMin + _LeftBgPadding, placesRect.yMin, placesRect.xMax  - _Rect.xMin - _LeftBgPadding, _Rect.height), _LeftBgStyle);
        UIImage.Create(_BacksNode, "back_right", new Rect(payoutRect.xMin, placesRect.yMin, _Rect.xMax - payoutRect.xMin - _RightBgPadding,  _Rect.height), _RightBgStyle);
        UIText.Create(_TextsNode, "buyin_fee", placesRect, _PlacesText,   _PlacesStyle);
        UIText.Create(_TextsNode, "buyin_fee", payoutRect, _PayoutText, _PayoutStyle);
        if (_DrawBottomLine)
        {
            // Separator is 2 pixels tall at the bottom of the row, with width of the cell less 40,
            // starting at x = COL_TEXT_PADDING.
            UIImage.Create(_BacksNode, "bottom_line", new Rect(COL_TEXT_PADDING, placesRect.yMax - 2f, _Rect.width - 40, 2f), UIRender.GetStyle("mtt_payout_table_cell_line"));
        }
    }


    void LoadTextStyles()
    {
        // Texts for every payout, so the fitted size accommodates the longest place range and the
        // largest amount; with no payouts these lists are empty.
        var placesTexts = m_PayoutTable.OrderedPayouts.Select(GetPlacesText).ToList();
        var payoutTexts = m_PayoutTable.OrderedPayouts.Select(GetPayoutText).ToList();

        // Both data styles are fitted against the same two text sets, and the header styles
        // against the two header labels only.
        m_PlacesStyle = FitTableTextStyle(UIRender.GetStyle("mtt_payout_table_left"), placesTexts.ToArray(), payoutTexts.ToArray());
        m_PayoutStyle = FitTableTextStyle(UIRender.GetStyle("mtt_payout_table_right"), placesTexts.ToArray(), payoutTexts.ToArray());

        m_PlacesHeaderStyle = FitTableTextStyle(UIRender.GetStyle("mtt_payout_table_header_left"), new[] { GetPlacesHeaderText() }, new[] { GetPayoutHeaderText() });
        m_PayoutHeaderStyle = FitTableTextStyle(UIRender.GetStyle("mtt_payout_table_header_right"), new[] { GetPlacesHeaderText() }, new[] { GetPayoutHeaderText() });
    }


    UIStyle FitTableTextStyle(UIStyle _Style, string[] _LeftColumnTexts, string[] _RightColumnTexts)
    {
        // Fits the left texts into the place area, then fits that result against the right texts
        // in the payout area, so the style satisfies both. Example: a 270 column leaves 270 - 90 -
        // 40 = 140 for payouts.
        UIStyle s = _Style.GetFitStyle(_LeftColumnTexts, PLACE_WIDTH, ROW_HEIGHT);
        return s.GetFitStyle(_RightColumnTexts, ColumnWidth - PLACE_WIDTH - COL_TEXT_PADDING * 2, ROW_HEIGHT);
    }


    string GetSubTitlte(long _BuyIn, long _Fee)     => Language.Format("TOURNAMENT_MTT_BUYIN_FEE", Utility.ToDisplayCurrencyString(_BuyIn, true, false, false), Utility.ToDisplayCurrencyString(_Fee, true, false, false));
    string GetPlacesHeaderText()                    => Language.Get("TOURNAMENT_MTT_PLACE");
    string GetPayoutHeaderText()                    => Language.Get("TOURNAMENT_MTT_PAYOUT");
    /// <summary>
    /// A single place shows just its number; a range uses the TOURNAMENT_MTT_PLACES format with min
    /// and max; null gives an empty string for padding rows.
    /// </summary>
    string GetPlacesText(MTTData.Payout _Payout)    => _Payout == null ? string.Empty : _Payout.PlaceMin == _Payout.PlaceMax ? _Payout.PlaceMin.ToString() : Language.Format("TOURNAMENT_MTT_PLACES", _Payout.PlaceMin, _Payout.PlaceMax);
    /// <summary>
    /// The amount shown is the payout's Percent multiplied by m_PrizePool.
    /// </summary>
    string GetPayoutText(MTTData.Payout _Payout)    => _Payout == null ? string.Empty : Utility.ToDisplayCurrencyString(_Payout.Percent * m_PrizePool, false, false, true, true, false);
}
