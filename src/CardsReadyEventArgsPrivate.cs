/*
 * Reads this player's pocket cards from the private message and dispatches them through EventSink.
 */
using System.Xml.Linq;
using Network;

/// <summary>
/// This player's pocket cards (private code 6), one CARD child each.
/// </summary>
public class CardsReadyEventArgsPrivate : PrivatePokerEventArgs
{
	public CardsReadyEventArgsPrivate(XContainer _Node) : base(_Node)
	{
		XElement message = PrivateMessage(_Node);
		// A message with no CARD children gives an empty array, not null.
		Cards = CardInfo.ParseAll(message.Elements("CARD"));
	}

	public CardsReadyEventArgsPrivate(CardsReadyEventArgsPrivate _Original) : base(_Original)
	{
		// The clone shares the same array of cards.
		Cards = _Original.Cards;
	}

	public CardInfo[] Cards { get; private set; }

	public override GameEventArgs Clone()
	{
		return new CardsReadyEventArgsPrivate(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeCardsReadyPrivate(this);
	}
}
