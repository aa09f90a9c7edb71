using System.Xml.Linq;
using Network;

/// <summary>
/// A place changes a pocket card (code 201): POSITION in the hand, CARD the new card.
/// </summary>
public class ChangeCardEventArgs : PokerEventArgs
{
	public ChangeCardEventArgs(XContainer _Node) : base(_Node)
	{
		XElement message = CommonMessage(_Node);
		Who = message.GetIntAttr("WHO", -1);
		Position = message.GetIntAttr("POSITION", 0);
		Card = CardInfo.Parse(message.Element("CARD"));
	}

	public ChangeCardEventArgs(ChangeCardEventArgs _Original) : base(_Original)
	{
		Who = _Original.Who;
		Position = _Original.Position;
		Card = _Original.Card;
	}

	public int Who { get; private set; }

	public int Position { get; private set; }

	public CardInfo Card { get; private set; }

	public override GameEventArgs Clone()
	{
		return new ChangeCardEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeChangeCard(this);
	}
}
