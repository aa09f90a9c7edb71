/*
 * Builds the unicorn kingdom symbol pay table by splitting the container into an upper high region
 * and a lower low region, building entries for '*' and 'A' to 'E' and for 'a' to 'e', and passing
 * each list to its own view builder.
 */
using UnityEngine;
using System.Linq;

// Create views for pay table items in unicorn kingdom slots.
public class UISlotsPayTableItemsUnicornKingdom : UISlotsPayTableItemsBase
{
	/// <summary>
	/// Null entries from CreatePayTableItem are filtered out of both lists, so only symbols that
	/// have an entry reach the view builders.
	/// </summary>
	protected override void Create(Rect _Rect, SlotsType _SlotsType, SlotsPayoutInfo _PayoutInfo)
	{
		// create container
		base.Create(_Rect, _SlotsType, _PayoutInfo);

		// high/low regions
		Rect highRect = new Rect(0f, 0f, RectInLCS.width, RectInLCS.height * 0.65f);
		// The high region takes 65% of the height and the low region takes the rest after a
		// 10-unit gap; a 400-high container gives a high height of 260, a low y of 270 and a low
		// height of 130.
		Rect lowRect = new Rect(0f, highRect.height + 10f, RectInLCS.width, RectInLCS.height - highRect.height - 10f);

		// high pay items
		PaytableItemInfo[] highItems = new[]
		{
			CreatePayTableItem(_PayoutInfo, '*', 1.0f),
			CreatePayTableItem(_PayoutInfo, 'A', 1.0f),
			CreatePayTableItem(_PayoutInfo, 'B', 1.0f),
			CreatePayTableItem(_PayoutInfo, 'C', 1.0f),
			CreatePayTableItem(_PayoutInfo, 'D', 1.0f),
			CreatePayTableItem(_PayoutInfo, 'E', 1.0f)
		}
		.Where(item => item != null).ToArray();

		// low pay items
		PaytableItemInfo[] lowItems = new[]
		{
			CreatePayTableItem(_PayoutInfo, 'a', 1.0f),
			CreatePayTableItem(_PayoutInfo, 'b', 1.0f),
			CreatePayTableItem(_PayoutInfo, 'c', 1.0f),
			CreatePayTableItem(_PayoutInfo, 'd', 1.0f),
			CreatePayTableItem(_PayoutInfo, 'e', 1.0f)
		}
		.Where(item => item != null).ToArray();

		// high symbols
		CreateHighItemsViews(highRect, highItems);

		// low symbols (letters)
		CreateLowItemsViews(lowRect, lowItems);
	}
}
