using System.Xml.Linq;
using Network;

/// <summary>
/// A new hand is dealt (code 3). When the message holds the desk (DESK child) its state is
/// parsed, else State is null and the table keeps its own.
/// </summary>
public class NewHandEventArgs : PokerEventArgs
{
	public NewHandEventArgs(XContainer _Node) : base(_Node)
	{
		XElement message = CommonMessage(_Node);
		State = message.Element("DESK") != null ? new PokerTableState(message, TableID) : null;
	}

	public NewHandEventArgs(NewHandEventArgs _Original) : base(_Original)
	{
		State = _Original.State;
	}

	public PokerTableState State { get; private set; }

	public override GameEventArgs Clone()
	{
		return new NewHandEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeNewHand(this);
	}
}
