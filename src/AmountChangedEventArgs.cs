using System.Xml.Linq;
using Network;

/// <summary>
/// The chips of a place change outside a bet (code 153): AMOUNT is the new stack.
/// </summary>
public class AmountChangedEventArgs : PokerEventArgs
{
	public AmountChangedEventArgs(XContainer _Node) : base(_Node)
	{
		XElement message = CommonMessage(_Node);
		Who = message.GetIntAttr("WHO", -1);
		Amount = message.GetDoubleAttr("AMOUNT", 0d);
	}

	public AmountChangedEventArgs(AmountChangedEventArgs _Original) : base(_Original)
	{
		Who = _Original.Who;
		Amount = _Original.Amount;
	}

	public int Who { get; private set; }

	public double Amount { get; private set; }

	public override GameEventArgs Clone()
	{
		return new AmountChangedEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeAmountChanged(this);
	}
}
