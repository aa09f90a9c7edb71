using System.Xml.Linq;
using Network;

/// <summary>
/// Board cards are opened: flop (code 7), turn (8) or river (9); CARD children are the new
/// cards.
/// </summary>
public class PokerStageEventArgs : PokerEventArgs
{
	public PokerStageEventArgs(XContainer _Node, PokerStage _Stage) : base(_Node)
	{
		XElement message = CommonMessage(_Node);
		Stage = _Stage;
		Cards = CardInfo.ParseAll(message.Elements("CARD"));
	}

	public PokerStageEventArgs(PokerStageEventArgs _Original) : base(_Original)
	{
		Stage = _Original.Stage;
		Cards = _Original.Cards;
	}

	public PokerStage Stage { get; private set; }

	public CardInfo[] Cards { get; private set; }

	public override GameEventArgs Clone()
	{
		return new PokerStageEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokePokerStage(this);
	}
}
