/*
 * Lays out the Mayan Jungle pay table in the same steps: base setup, a 65% split of RectInLCS with
 * a 10-unit gap, two filtered symbol lists, then one view builder call per block.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// Mayan Jungle pay table uses the same 65% split and symbol sets as Grand Finale.
/// </summary>
public class UISlotsPayTableItemsMayanJungle : UISlotsPayTableItemsBase
{
    protected override void Create(Rect _Rect, SlotsType _SlotsType, SlotsPayoutInfo _PayoutInfo)
    {
        // Setup
        base.Create(_Rect, _SlotsType, _PayoutInfo);

        var highItemsRect = new Rect(0.0f, 0.0f, RectInLCS.width, RectInLCS.height * 0.65f);
        // The low block starts 10 below the top block and takes the rest, e.g. height 300 gives
        // 195 on top and 95 starting at y 205.
        var lowItemsRect = new Rect(0.0f, highItemsRect.height + 10.0f, RectInLCS.width, RectInLCS.height - highItemsRect.height - 10.0f);

        var itemInfo = new UISlotsPayTableItemsBase.PaytableItemInfo[]
        {
            CreatePayTableItem(_PayoutInfo, '*', 1.0f),
            CreatePayTableItem(_PayoutInfo, 'A', 1.0f),
            CreatePayTableItem(_PayoutInfo, 'B', 1.0f),
            CreatePayTableItem(_PayoutInfo, 'C', 1.0f),
            CreatePayTableItem(_PayoutInfo, 'D', 1.0f),
            CreatePayTableItem(_PayoutInfo, 'E', 1.0f),
        }.Where(_Item => _Item != null).ToArray();
        // Null results are dropped here too, so the bottom list may be shorter or empty.
        var itemSymbols = new UISlotsPayTableItemsBase.PaytableItemInfo[]
        {
            CreatePayTableItem(_PayoutInfo, 'a', 1.0f),
            CreatePayTableItem(_PayoutInfo, 'b', 1.0f),
            CreatePayTableItem(_PayoutInfo, 'c', 1.0f),
            CreatePayTableItem(_PayoutInfo, 'd', 1.0f),
            CreatePayTableItem(_PayoutInfo, 'e', 1.0f),
        }.Where(_Item => _Item != null).ToArray();
        CreateHighItemsViews(highItemsRect, itemInfo);
        CreateLowItemsViews(lowItemsRect, itemSymbols);
    }
}
