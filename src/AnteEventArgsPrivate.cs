using System.Xml.Linq;
using Network;

/// <summary>
/// The server asks this player to post the ante (private code 40).
/// </summary>
public class AnteEventArgsPrivate : PrivatePokerEventArgs
{
	public AnteEventArgsPrivate(XContainer _Node) : base(_Node)
	{
	}

	public AnteEventArgsPrivate(AnteEventArgsPrivate _Original) : base(_Original)
	{
	}

	public override GameEventArgs Clone()
	{
		return new AnteEventArgsPrivate(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeAntePrivate(this);
	}
}
