using System.Xml.Linq;
using Network;

/// <summary>
/// A tournament player waits for the move from the first to the second desk (code 302,
/// common or private): TIME is the wait in seconds.
/// </summary>
public class MTTWaitForSecondTableEventArgs : PokerEventArgs
{
	public MTTWaitForSecondTableEventArgs(XContainer _Node) : base(_Node)
	{
		XElement message = _Node.SelectSingleElement(COMMON_MESSAGE_PATH) ?? _Node.SelectSingleElement(PrivatePokerEventArgs.PRIVATE_MESSAGE_PATH);
		Time = message.GetFloatAttr("TIME", 0f);
	}

	public MTTWaitForSecondTableEventArgs(MTTWaitForSecondTableEventArgs _Original) : base(_Original)
	{
		Time = _Original.Time;
	}

	public float Time { get; private set; }

	public override GameEventArgs Clone()
	{
		return new MTTWaitForSecondTableEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeMTTWaitForSecondTable(this);
	}
}
