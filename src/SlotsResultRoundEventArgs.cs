/*
 * Round event carrying the outcome of a slots spin. The SPIN and JACKPOT children of the round
 * node are each wrapped in their info object when present, and the field stays null otherwise. The
 * copy constructor shares both objects, and Invoke passes the event to EventSink.
 */
using System.Xml.Linq;

public class SlotsResultRoundEventArgs : SlotsRoundEventArgs
{
	public readonly SlotsSpinInfo SpinInfo;

	public readonly SlotsJackpotInfo JackpotInfo;

	public SlotsResultRoundEventArgs(ulong _TableID, ulong _EventID, XElement _Node) : base(_TableID, _EventID, _Node)
	{
		XElement spin = _Node.SelectSingleElement("SPIN", null);
		if (spin != null)
		{
			this.SpinInfo = new SlotsSpinInfo(spin);
		}
		XElement jackpot = _Node.SelectSingleElement("JACKPOT", null);
		if (jackpot != null)
		{
			this.JackpotInfo = new SlotsJackpotInfo(jackpot);
		}
	}

	public SlotsResultRoundEventArgs(SlotsResultRoundEventArgs _Original) : base(_Original)
	{
		this.SpinInfo = _Original.SpinInfo;
		this.JackpotInfo = _Original.JackpotInfo;
	}

	public override void Invoke()
	{
		EventSink.InvokeSlotsResultRound(this);
	}
}
