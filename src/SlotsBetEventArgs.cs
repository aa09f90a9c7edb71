/*
 * Game event for a slots bet, read from an XML node. The deal id and amount default to 0 when
 * their attributes are absent, and PlayerInfo stays null without a PLAYER child. Clone goes
 * through the copy constructor, which shares the same PlayerInfo, and Invoke passes the event to
 * EventSink.
 */
using Network;
using System.Xml.Linq;

public class SlotsBetEventArgs : GameEventArgs
{
	public readonly int DealID;

	public readonly long Amount;

	public readonly PlayerInfo PlayerInfo;

	public SlotsBetEventArgs(ulong _TableID, ulong _EventID, XElement _Node) : base(_TableID, _EventID)
	{
		this.DealID = _Node.GetIntAttr("DEAL_ID", 0);
		this.Amount = _Node.GetLongAttr("AMOUNT", 0L);
		XElement xElement = _Node.SelectSingleElement("PLAYER", null);
		if (xElement != null)
		{
			this.PlayerInfo = PlayerInfo.Parse(xElement, GameID.SLOTS);
		}
	}

	public SlotsBetEventArgs(SlotsBetEventArgs _Original) : base(_Original)
	{
		this.DealID = _Original.DealID;
		this.Amount = _Original.Amount;
		this.PlayerInfo = _Original.PlayerInfo;
	}

	public override GameEventArgs Clone()
	{
		return new SlotsBetEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeSlotsBet(this);
	}
}
