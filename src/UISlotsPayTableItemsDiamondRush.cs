/*
 * Splits the Diamond Rush pay table into a high-symbol band with the wild first and a low-symbol
 * band below it. Each band is built from the payout info, one entry per symbol.
 */
using System.Linq;
using UnityEngine;

public class 
UISlotsPayTableItemsDiamondRush: UISlotsPayTableItemsBase
{
    private const char      WILD_SYMBOL     = '*';
    private const string    HIGH_SYMBOLS    = "ABCDE";
    private const string    LOW_SYMBOLS     = "abcde";

	//-----------------------------------------------------
	// Overriden functions
	
	protected override void
	Create(Rect _Rect, SlotsType _SlotsType, SlotsPayoutInfo _PayoutInfo)
	{
		base.Create(_Rect, _SlotsType, _PayoutInfo);
		
		// The high band takes 65% of the height and the low band the rest after a 10-unit gap.
		// With a height of 600, high is 0..390 and low starts at 400 with height 200.
		var highItemRect = new Rect(0.0f, 0.0f, RectInLCS.width, RectInLCS.height * 0.65f);
		var lowItemRect = new Rect(0.0f, highItemRect.height + 10, RectInLCS.width, RectInLCS.height - highItemRect.height - 10);

	    var highItems = new PaytableItemInfo[]
	    {
            CreatePayTableItem(_PayoutInfo, WILD_SYMBOL),
            CreatePayTableItem(_PayoutInfo, HIGH_SYMBOLS[0]),
            CreatePayTableItem(_PayoutInfo, HIGH_SYMBOLS[1]),
            CreatePayTableItem(_PayoutInfo, HIGH_SYMBOLS[2]),
            CreatePayTableItem(_PayoutInfo, HIGH_SYMBOLS[3]),
            CreatePayTableItem(_PayoutInfo, HIGH_SYMBOLS[4]),
        }.Where(_Item => _Item != null).ToArray();

        var lowItems = new PaytableItemInfo[]
        {
            CreatePayTableItem(_PayoutInfo, LOW_SYMBOLS[0]),
            CreatePayTableItem(_PayoutInfo, LOW_SYMBOLS[1]),
            CreatePayTableItem(_PayoutInfo, LOW_SYMBOLS[2]),
            CreatePayTableItem(_PayoutInfo, LOW_SYMBOLS[3]),
            CreatePayTableItem(_PayoutInfo, LOW_SYMBOLS[4]),
        }.Where(_Item => _Item != null).ToArray();

	    CreateHighItemsViews(highItemRect, highItems);
        CreateLowItemsViews(lowItemRect, lowItems);
	}
}
