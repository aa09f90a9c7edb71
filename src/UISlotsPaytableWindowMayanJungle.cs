/*
 * Replaces the line pages with a single page, titled from SLOTS_PAYTABLE_TITLE, that holds the
 * Mayan Jungle lines page; the line data passed in is not used.
 */
using System;

public class UISlotsPaytableWindowMayanJungle : UISlotsPaytableWindow
{
    protected override void CreateLinesPages(LineData[] _LinesDatas)
    {
        CreatePage(Language.Get("SLOTS_PAYTABLE_TITLE"), String.Empty, 
            (_Node, _Rect) =>
            {
                UISlotsPayTableLinesPageMayanJungle.Create(_Node, "lines_page", _Rect);
            });
    }
}
