using System.Xml.Linq;
using Network;

/// <summary>
/// The stakes of the betting round go to the pots (code 171): each STAKE child is what a
/// place put in a pot.
/// </summary>
public class CollectPotEventArgs : PokerEventArgs
{
	public CollectPotEventArgs(XContainer _Node) : base(_Node)
	{
		XElement message = CommonMessage(_Node);
		Pots = PokerNetUtils.ParsePokerStakes(message.Elements("STAKE"));
	}

	public CollectPotEventArgs(CollectPotEventArgs _Original) : base(_Original)
	{
		Pots = _Original.Pots;
	}

	public Stake[] Pots { get; private set; }

	public override GameEventArgs Clone()
	{
		return new CollectPotEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeCollectPot(this);
	}
}
