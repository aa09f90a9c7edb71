using System.Xml.Linq;
using Network;

/// <summary>
/// The tournament this player is seated in starts in TIME seconds (private code 300).
/// </summary>
public class MTTWaitForStartEventArgsPrivate : PrivatePokerEventArgs
{
	public MTTWaitForStartEventArgsPrivate(XContainer _Node) : base(_Node)
	{
		XElement message = PrivateMessage(_Node);
		Time = message.GetFloatAttr("TIME", 0f);
	}

	public MTTWaitForStartEventArgsPrivate(MTTWaitForStartEventArgsPrivate _Original) : base(_Original)
	{
		Time = _Original.Time;
	}

	public float Time { get; private set; }

	public override GameEventArgs Clone()
	{
		return new MTTWaitForStartEventArgsPrivate(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeMTTWaitForStart(this);
	}
}
