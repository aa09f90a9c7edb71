/*
 * Parses the common part of a card-transfer answer into the answering place and its decision, then
 * dispatches itself through EventSink.
 */
using System.Xml.Linq;
using Network;

/// <summary>
/// The receiving place answers a card transfer (code 203).
/// </summary>
public class CardTransferResponseEventArgs : PokerEventArgs
{
	public CardTransferResponseEventArgs(XContainer _Node) : base(_Node)
	{
		XElement message = CommonMessage(_Node);
		Who = message.GetIntAttr("WHO", -1);
		// A missing ACCEPTED attribute counts as a refusal.
		Accepted = message.GetBoolAttr("ACCEPTED", false);
	}

	public CardTransferResponseEventArgs(CardTransferResponseEventArgs _Original) : base(_Original)
	{
		Who = _Original.Who;
		// The copy constructor serves Clone.
		Accepted = _Original.Accepted;
	}

	public int Who { get; private set; }

	public bool Accepted { get; private set; }

	public override GameEventArgs Clone()
	{
		return new CardTransferResponseEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeCardTransferResponse(this);
	}
}
