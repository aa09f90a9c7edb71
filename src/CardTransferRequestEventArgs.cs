using System.Xml.Linq;
using Network;

/// <summary>
/// A place passes a card to another (code 202): STATUS 1 when asked, 2 when done; TO is
/// the receiving place.
/// </summary>
public class CardTransferRequestEventArgs : PokerEventArgs
{
	public CardTransferRequestEventArgs(XContainer _Node) : base(_Node)
	{
		XElement message = CommonMessage(_Node);
		Who = message.GetIntAttr("WHO", -1);
		Status = message.GetIntAttr("STATUS", 0);
		To = message.GetIntAttr("TO", -1);
	}

	public CardTransferRequestEventArgs(CardTransferRequestEventArgs _Original) : base(_Original)
	{
		Who = _Original.Who;
		Status = _Original.Status;
		To = _Original.To;
	}

	public int Who { get; private set; }

	public int Status { get; private set; }

	public int To { get; private set; }

	public override GameEventArgs Clone()
	{
		return new CardTransferRequestEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeCardTransferRequest(this);
	}
}
