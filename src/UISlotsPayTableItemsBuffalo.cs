/*
 * Builds the pay table layout for one slots game. It splits the area into a high band and a low
 * band, builds items for the wild symbol plus five high symbols and for five low symbols, and
 * drops any item that comes back null. Each list then goes to the base class's view builder along
 * with its band.
 */
using System.Linq;

using UnityEngine;

//--------------------------------------------------
public class UISlotsPayTableItemsBuffalo : UISlotsPayTableItemsBase
{
    protected override void Create(Rect _Rect, SlotsType _SlotsType, SlotsPayoutInfo _PayoutInfo)
    {
        base.Create(_Rect, _SlotsType, _PayoutInfo);

        // High symbols get the top 65% of the area and low symbols the rest after a 10-unit gap.
        Rect highRect = new Rect(0.0f, 0.0f, RectInLCS.width, RectInLCS.height * 0.65f);
        // For example, a height of 400 gives a high band of 260, and the low band starts at 270
        // with a height of 130.
        Rect lowRect = new Rect(0.0f, highRect.height + 10.0f, RectInLCS.width, RectInLCS.height - highRect.height - 10.0f);

        // Null items are filtered out, so this array can hold fewer than six entries, and the
        // views receive only what was built.
        PaytableItemInfo[] highPaytableItems = (new[]
        {
            CreatePayTableItem(_PayoutInfo, SlotsUtils.WILD_SYMBOL), 
            
            CreatePayTableItem(_PayoutInfo, SlotsUtils.HIGH_SYMBOLS[0]),
            CreatePayTableItem(_PayoutInfo, SlotsUtils.HIGH_SYMBOLS[1]),
            CreatePayTableItem(_PayoutInfo, SlotsUtils.HIGH_SYMBOLS[2]),
            CreatePayTableItem(_PayoutInfo, SlotsUtils.HIGH_SYMBOLS[3]),
            CreatePayTableItem(_PayoutInfo, SlotsUtils.HIGH_SYMBOLS[4]),
        })
        .Where(_Item => _Item != null).ToArray();

        PaytableItemInfo[] lowPaytableItems = (new[]
        {
            CreatePayTableItem(_PayoutInfo, SlotsUtils.LOW_SYMBOLS[0]),
            CreatePayTableItem(_PayoutInfo, SlotsUtils.LOW_SYMBOLS[1]),
            CreatePayTableItem(_PayoutInfo, SlotsUtils.LOW_SYMBOLS[2]),
            CreatePayTableItem(_PayoutInfo, SlotsUtils.LOW_SYMBOLS[3]),
            CreatePayTableItem(_PayoutInfo, SlotsUtils.LOW_SYMBOLS[4]),
        })
        .Where(_Item => _Item != null).ToArray();

        CreateHighItemsViews(highRect, highPaytableItems);
        CreateLowItemsViews(lowRect, lowPaytableItems);
    }
}
