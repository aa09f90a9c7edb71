/*
 * Parses the private part of a card-transfer message into the giving place, the receiving place
 * and the card, then dispatches itself through EventSink.
 */
using System.Xml.Linq;
using Network;

/// <summary>
/// A card passed between two places, seen only by them (private code 204).
/// </summary>
public class CardTransferEventArgsPrivate : PrivatePokerEventArgs
{
	public CardTransferEventArgsPrivate(XContainer _Node) : base(_Node)
	{
		XElement message = PrivateMessage(_Node);
		// A missing FROM or TO attribute gives -1.
		From = message.GetIntAttr("FROM", -1);
		To = message.GetIntAttr("TO", -1);
		// Without a CARD child, Card stays null.
		Card = CardInfo.Parse(message.Element("CARD"));
	}

	public CardTransferEventArgsPrivate(CardTransferEventArgsPrivate _Original) : base(_Original)
	{
		From = _Original.From;
		To = _Original.To;
		// The copy points to the same CardInfo object, not a new one.
		Card = _Original.Card;
	}

	public int From { get; private set; }

	public int To { get; private set; }

	public CardInfo Card { get; private set; }

	public override GameEventArgs Clone()
	{
		return new CardTransferEventArgsPrivate(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeCardTransferPrivate(this);
	}
}
