/*
 * Event data for the pot of a boost desk growing: the desk, the place that raised it and the new
 * pot value, parsed from a server XML node, copied for Clone and dispatched to
 * EventSink.InvokeBoostPot.
 */
using System.Xml.Linq;
using Network;

public delegate void BoostPotEventHandler(BoostPotEventArgs _Args);

public class BoostPotEventArgs : PokerEventArgs
{
	public int DeskID
	{
		get;
		private set;
	}

	public int PlayerID
	{
		get;
		private set;
	}

	public long Value
	{
		get;
		private set;
	}

	public BoostPotEventArgs(int _DeskID, int _PlayerID, long _Value)
	{
		DeskID = _DeskID;
		PlayerID = _PlayerID;
		Value = _Value;
	}

	/// <summary>
	/// The pot of a boost desk grows (code 209): WHO is the place that raised it, VALUE the pot.
	/// </summary>
	public BoostPotEventArgs(XContainer _Node) : base(_Node)
	{
		XElement message = CommonMessage(_Node);
		DeskID = (int)TableID;
		// A missing WHO attribute reads as place -1 and a missing VALUE as a pot of 0.
		PlayerID = message.GetIntAttr("WHO", -1);
		Value = message.GetLongAttr("VALUE", 0L);
	}

	public BoostPotEventArgs(BoostPotEventArgs _Original) : base(_Original)
	{
		DeskID = _Original.DeskID;
		PlayerID = _Original.PlayerID;
		Value = _Original.Value;
	}

	public override GameEventArgs Clone()
	{
		return new BoostPotEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeBoostPot(this);
	}
}
