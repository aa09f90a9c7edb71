using System.Xml.Linq;
using Network;

/// <summary>
/// The best hand of a place (private code 154): COMBINATION names the CardCombination, CARD
/// children are its cards.
/// </summary>
public class CardsCombinationEventArgs : PrivatePokerEventArgs
{
	public CardsCombinationEventArgs(XContainer _Node) : base(_Node)
	{
		XElement message = PrivateMessage(_Node);
		Who = message.GetIntAttr("WHO", -1);
		Combination = message.GetEnumAttr("COMBINATION", CardCombination.None, true);
		Cards = CardInfo.ParseAll(message.Elements("CARD"));
	}

	public CardsCombinationEventArgs(CardsCombinationEventArgs _Original) : base(_Original)
	{
		Who = _Original.Who;
		Combination = _Original.Combination;
		Cards = _Original.Cards;
	}

	public int Who { get; private set; }

	public CardCombination Combination { get; private set; }

	public CardInfo[] Cards { get; private set; }

	public override GameEventArgs Clone()
	{
		return new CardsCombinationEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokePlayerCards(this);
	}
}
