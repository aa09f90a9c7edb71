/*
 * Parses a sit-out notice from the desk's common message, keeping the seat and its sit-out length,
 * and passes it to EventSink when invoked; Clone copies both values.
 */
using System.Xml.Linq;
using Network;

/// <summary>
/// A place sits out (code 10) for TIME seconds.
/// </summary>
public class PlayerSitOutEventArgs : PokerEventArgs
{
	public PlayerSitOutEventArgs(XContainer _Node) : base(_Node)
	{
		XElement message = CommonMessage(_Node);
		Who = message.GetIntAttr("WHO", -1);
		// TIME is read as whole seconds and is 0 when the attribute is absent.
		Time = message.GetIntAttr("TIME", 0);
	}

	public PlayerSitOutEventArgs(PlayerSitOutEventArgs _Original) : base(_Original)
	{
		Who = _Original.Who;
		Time = _Original.Time;
	}

	public int Who { get; private set; }

	public int Time { get; private set; }

	public override GameEventArgs Clone()
	{
		return new PlayerSitOutEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokePlayerSitOut(this);
	}
}
