using UnityEngine;

/// <summary>
/// Table list of the hold'em lobby (HD): one row per table with blinds, buy-in, average pot, seats
/// and speed; the header holds the seats, speed, full, empty and VIP filters, replaced by the rake
/// rule while a pro table is selected.
/// </summary>
public class UITexasTableGrid : UIPokerTableGrid
{
    public override string[] Columns
    {
        get
        {
            // The order matches the label indexes of UIPokerTableGridRow.
            string[] columnsStrings = {
                    "TABLE_GRID_COLUMN_BLINDS",
                    "TABLE_GRID_COLUMN_BUY_IN",
                    "TABLE_GRID_COLUMN_AVERAGE_POT",
                    "TABLE_GRID_COLUMN_SEATS",
                    "TABLE_GRID_COLUMN_SPEED"
            };

            return columnsStrings;
        }
    }

    /// <summary>
    /// Five filter buttons of equal width side by side, 4 apart and 4 in from the header's edges.
    /// </summary>
    protected override void CreatePanel()
    {
        const float MARGIN = 4f;
        const float INTERVAL = 4f;
        float height = Header.RectInLCS.height - 2f * MARGIN - HEADER_SPLIT;
        float width = (Header.RectInLCS.width - 2f * MARGIN - 4f * INTERVAL) / 5f;

        m_FiltersPanel = UINode.Create(Header, "filters", Header.RectInLCS, false);
        float x = Header.RectInLCS.x + MARGIN;
        float y = Header.RectInLCS.y + MARGIN;
        CreateButtonSeats(m_FiltersPanel, new Rect(x, y, width, height));
        x += width + INTERVAL;
        CreateButtonSpeed(m_FiltersPanel, new Rect(x, y, width, height));
        x += width + INTERVAL;
        CreateButtonFull(m_FiltersPanel, new Rect(x, y, width, height));
        x += width + INTERVAL;
        CreateButtonEmpty(m_FiltersPanel, new Rect(x, y, width, height));
        x += width + INTERVAL;
        CreateButtonVIP(m_FiltersPanel, new Rect(x, y, width, height));

        m_ProPanel = UIText.Create(Header, "pro", new Rect(Header.RectInLCS.x, Header.RectInLCS.y, Header.RectInLCS.width, Header.RectInLCS.height - HEADER_SPLIT),
            string.Empty, UIRender.GetStyle("table_grid_button_single_label"));
        m_ProPanel.gameObject.SetActive(false);

        AddSortColumn(3, SortByPlayersLength);
    }

    protected override UIBaseTableGridRow CreateRow(TableInfo _Table, Rect _Rect, string _Name)
    {
        // Rows are parented to the movable part of the view so they scroll with it.
        return UIPokerTableGridRow.Create(TablesView.Movable, "table_" + _Name, _Rect, _Table, this, SelectRow);
    }
}
