using System.Xml.Linq;
using Network;

/// <summary>
/// This player opened a card after the stake (private code 207): POSITION in the hand.
/// </summary>
public class FlipCardEventArgsPrivate : PrivatePokerEventArgs
{
	public FlipCardEventArgsPrivate(XContainer _Node) : base(_Node)
	{
		XElement message = PrivateMessage(_Node);
		Position = message.GetIntAttr("POSITION", 0);
		Card = CardInfo.Parse(message.Element("CARD"));
	}

	public FlipCardEventArgsPrivate(FlipCardEventArgsPrivate _Original) : base(_Original)
	{
		Position = _Original.Position;
		Card = _Original.Card;
	}

	public int Position { get; private set; }

	public CardInfo Card { get; private set; }

	public override GameEventArgs Clone()
	{
		return new FlipCardEventArgsPrivate(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeFlipCardPrivate(this);
	}
}
