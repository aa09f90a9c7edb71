/*
 * Builds a paytable page that splits its area into two bands and fills each with payout entries
 * for fixed symbol characters.
 */
using System.Linq;
using UnityEngine;

public class UISlotsPayTableItemsCleopatra : UISlotsPayTableItemsBase 
{
	/// <summary>
	/// Paytable split into high symbols in the top 65 percent and low symbols below a 10-unit gap.
	/// </summary>
	protected override void Create(Rect _Rect, SlotsType _SlotsType, SlotsPayoutInfo _PayoutInfo)
	{
		base.Create(_Rect, _SlotsType, _PayoutInfo);

		Rect highRect = new Rect(0, 0, this.RectInLCS.width, this.RectInLCS.height * 0.65f);
		// The low band takes what is left after the gap; for example, a height of 400 gives a high
		// band of 260, and a low band that starts at 270 with height 130.
		Rect lowRect = new Rect(0, highRect.height + 10, this.RectInLCS.width, this.RectInLCS.height - highRect.height - 10);

		// Entries for which CreatePayTableItem returns null are dropped, so a band can show fewer
		// than its six or five symbols.
		PaytableItemInfo[] highItems = new PaytableItemInfo[]
		{
			this.CreatePayTableItem(_PayoutInfo, '*'),
			this.CreatePayTableItem(_PayoutInfo, "ABCDE"[0]),
			this.CreatePayTableItem(_PayoutInfo, "ABCDE"[1]),
			this.CreatePayTableItem(_PayoutInfo, "ABCDE"[2]),
			this.CreatePayTableItem(_PayoutInfo, "ABCDE"[3]),
			this.CreatePayTableItem(_PayoutInfo, "ABCDE"[4])
		}.Where(_Item => _Item != null).ToArray();

		PaytableItemInfo[] lowItems = new PaytableItemInfo[]
		{
			this.CreatePayTableItem(_PayoutInfo, "abcde"[0]),
			this.CreatePayTableItem(_PayoutInfo, "abcde"[1]),
			this.CreatePayTableItem(_PayoutInfo, "abcde"[2]),
			this.CreatePayTableItem(_PayoutInfo, "abcde"[3]),
			this.CreatePayTableItem(_PayoutInfo, "abcde"[4])
		}.Where(_Item => _Item != null).ToArray();

		this.CreateHighItemsViews(highRect, highItems);
		this.CreateLowItemsViews(lowRect, lowItems);
	}
}
