using System.Xml.Linq;
using Network;

/// <summary>
/// The hand is over (code 0): each STAKE child is what a place wins from a pot.
/// </summary>
public class GameEndedEventArgs : PokerEventArgs
{
	public GameEndedEventArgs(XContainer _Node) : base(_Node)
	{
		XElement message = CommonMessage(_Node);
		Wins = PokerNetUtils.ParsePokerStakes(message.Elements("STAKE"));
	}

	public GameEndedEventArgs(GameEndedEventArgs _Original) : base(_Original)
	{
		Wins = _Original.Wins;
	}

	public Stake[] Wins { get; private set; }

	public override GameEventArgs Clone()
	{
		return new GameEndedEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeGameEnded(this);
	}
}
