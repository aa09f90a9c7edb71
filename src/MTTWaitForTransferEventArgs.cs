using System.Xml.Linq;
using Network;

/// <summary>
/// A tournament player waits to be moved to another desk (code 301, common or private):
/// TIME is the wait in seconds.
/// </summary>
public class MTTWaitForTransferEventArgs : PokerEventArgs
{
	public MTTWaitForTransferEventArgs(XContainer _Node) : base(_Node)
	{
		XElement message = _Node.SelectSingleElement(COMMON_MESSAGE_PATH) ?? _Node.SelectSingleElement(PrivatePokerEventArgs.PRIVATE_MESSAGE_PATH);
		Time = message.GetFloatAttr("TIME", 0f);
	}

	public MTTWaitForTransferEventArgs(MTTWaitForTransferEventArgs _Original) : base(_Original)
	{
		Time = _Original.Time;
	}

	public float Time { get; private set; }

	public override GameEventArgs Clone()
	{
		return new MTTWaitForTransferEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeMTTWaitForTransfer(this);
	}
}
