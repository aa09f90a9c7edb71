/*
 * A leave message: WHO, the place that leaves, is read from the common message and is -1 when
 * absent; clones keep it, and Invoke hands the message to the event sink.
 */
using System.Xml.Linq;
using Network;

/// <summary>
/// A place leaves the desk (code 30).
/// </summary>
public class PlayerLeaveGameEventArgs : PokerEventArgs
{
	public PlayerLeaveGameEventArgs(XContainer _Node) : base(_Node)
	{
		XElement message = CommonMessage(_Node);
		Who = message.GetIntAttr("WHO", -1);
	}

	public PlayerLeaveGameEventArgs(PlayerLeaveGameEventArgs _Original) : base(_Original)
	{
		Who = _Original.Who;
	}

	public int Who { get; private set; }

	public override GameEventArgs Clone()
	{
		return new PlayerLeaveGameEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokePlayerLeaveGame(this);
	}
}
