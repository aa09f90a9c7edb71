/*
 * Turns a jackpot-winners XML node into an event. The JACKPOT element gives the jackpot ID and
 * places count, TOP_RANKS gives the ranked winners, and an optional NEXT_JACKPOT describes the
 * following jackpot. Clone and Invoke let the event be copied and sent to EventSink.
 */
using Network;
using System.Xml.Linq;

public class SlotsJackpotWinnersEventArgs : GameEventArgs
{
	public readonly int JackpotID;

	public readonly SlotsJackpotRankInfo[] Ranks;

	public readonly int Count;

	public readonly SlotsJackpotInfo NextJackpotInfo;

	public SlotsJackpotWinnersEventArgs(ulong _TableID, ulong _EventID, XElement _Node) : base(_TableID, _EventID)
	{
		// JACKPOT is passed on whether present or not. NEXT_JACKPOT is parsed only when present,
		// so NextJackpotInfo may be null.
		SlotsJackpotInfo slotsJackpotInfo = new SlotsJackpotInfo(_Node.SelectSingleElement("JACKPOT", null));
		// Only the ID and places count are taken from the parsed JACKPOT info; the info object
		// itself is not kept on the event.
		this.JackpotID = slotsJackpotInfo.ID;
		this.Count = slotsJackpotInfo.PlacesCount;
		// Ranks come from the nested TOP_RANKS/JACKPOT_RANK path.
		this.Ranks = SlotsJackpotRankInfo.ParseAll(_Node.SelectElements("TOP_RANKS/JACKPOT_RANK", null));
		XElement xElement = _Node.SelectSingleElement("NEXT_JACKPOT", null);
		if (xElement != null)
		{
			this.NextJackpotInfo = new SlotsJackpotInfo(xElement);
		}
	}

	/// <summary>
	/// The copy shares the Ranks array with the original rather than duplicating it.
	/// </summary>
	public SlotsJackpotWinnersEventArgs(SlotsJackpotWinnersEventArgs _Original) : base(_Original)
	{
		this.JackpotID = _Original.JackpotID;
		this.Count = _Original.Count;
		this.Ranks = _Original.Ranks;
		this.NextJackpotInfo = _Original.NextJackpotInfo;
	}

	public override GameEventArgs Clone()
	{
		return new SlotsJackpotWinnersEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeSlotsJackpotWinners(this);
	}
}
