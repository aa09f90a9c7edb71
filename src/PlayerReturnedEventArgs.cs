/*
 * Parses a return-from-sit-out notice from the desk's common message and passes it to EventSink
 * when invoked; Clone copies it through the copy constructor.
 */
using System.Xml.Linq;
using Network;

/// <summary>
/// A place returns from sit-out (code 13).
/// </summary>
public class PlayerReturnedEventArgs : PokerEventArgs
{
	public PlayerReturnedEventArgs(XContainer _Node) : base(_Node)
	{
		XElement message = CommonMessage(_Node);
		// A missing WHO attribute gives -1, not seat 0.
		Who = message.GetIntAttr("WHO", -1);
	}

	public PlayerReturnedEventArgs(PlayerReturnedEventArgs _Original) : base(_Original)
	{
		Who = _Original.Who;
	}

	public int Who { get; private set; }

	public override GameEventArgs Clone()
	{
		return new PlayerReturnedEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokePlayerReturned(this);
	}
}
