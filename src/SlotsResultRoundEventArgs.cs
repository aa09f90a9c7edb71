using System.Xml.Linq;

public class SlotsResultRoundEventArgs : SlotsRoundEventArgs
{
	public readonly SlotsSpinInfo SpinInfo;

	public readonly SlotsJackpotInfo JackpotInfo;

	/// <summary>
	/// SpinInfo and JackpotInfo each stay null when their element is missing, so handlers must
	/// check both.
	/// </summary>
	public SlotsResultRoundEventArgs(ulong _TableID, ulong _EventID, XElement _Node) : base(_TableID, _EventID, _Node)
	{
		XElement xElement = _Node.SelectSingleElement("SPIN", null);
		if (xElement != null)
		{
			this.SpinInfo = new SlotsSpinInfo(xElement);
		}
		XElement xElement1 = _Node.SelectSingleElement("JACKPOT", null);
		if (xElement1 != null)
		{
			this.JackpotInfo = new SlotsJackpotInfo(xElement1);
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
