/*
 * Reads a free-spin round event from XML. SlotsRoundEventArgs parses the shared round data, then
 * the FREE_SPIN child fills five numeric fields, and Invoke passes the event to EventSink's
 * free-spin handler.
 */
using System.Xml.Linq;

public class SlotsFreeSpinRoundEventArgs : SlotsRoundEventArgs
{
	public readonly long Bet;

	public readonly int Count;

	public readonly int ExtraFreeSpins;

	public readonly int Series;

	public readonly long TotalPayout;

	/// <summary>
	/// Every field stays 0 when FREE_SPIN is missing. Count is read from LEFT and Bet from
	/// BASE_BET.
	/// </summary>
	public SlotsFreeSpinRoundEventArgs(ulong _TableID, ulong _EventID, XElement _Node) : base(_TableID, _EventID, _Node)
	{
		XElement xElement = _Node.SelectSingleElement("FREE_SPIN", null);
		if (xElement != null)
		{
			this.Bet = xElement.GetLongAttr("BASE_BET", 0L);
			this.Count = xElement.GetIntAttr("LEFT", 0);
			this.ExtraFreeSpins = xElement.GetIntAttr("EXTRA_FREE_SPINS", 0);
			this.Series = xElement.GetIntAttr("SERIES", 0);
			this.TotalPayout = xElement.GetLongAttr("TOTAL_PAYOUT", 0L);
		}
	}

	/// <summary>
	/// Copies the five fields one by one after the base copy. All of them are numbers, so the copy
	/// and the original share nothing here.
	/// </summary>
	public SlotsFreeSpinRoundEventArgs(SlotsFreeSpinRoundEventArgs _Original) : base(_Original)
	{
		this.Bet = _Original.Bet;
		this.Count = _Original.Count;
		this.ExtraFreeSpins = _Original.ExtraFreeSpins;
		this.Series = _Original.Series;
		this.TotalPayout = _Original.TotalPayout;
	}

	public override void Invoke()
	{
		EventSink.InvokeSlotsFreeSpinRound(this);
	}
}
