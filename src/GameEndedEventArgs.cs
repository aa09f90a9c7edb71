using System.Linq;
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
		Winners = Wins.GroupBy(_Win => _Win.Place)
			.Select(_Wins => new PokerWinner { Place = _Wins.Key, Amount = _Wins.Sum(_Win => _Win.Value) }).ToArray();
	}

	public GameEndedEventArgs(GameEndedEventArgs _Original) : base(_Original)
	{
		Wins = _Original.Wins;
		Winners = _Original.Winners;
	}

	public Stake[] Wins { get; private set; }

	/// <summary>
	/// One entry per winning place; the nicks are filled in by whoever knows the seats.
	/// </summary>
	public PokerWinner[] Winners { get; private set; }

	/// <summary>
	/// All chips won in the hand, the pots together.
	/// </summary>
	public double GameAmount
	{
		get { return Wins.Sum(_Win => _Win.Value); }
	}

	public override GameEventArgs Clone()
	{
		return new GameEndedEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeGameEnded(this);
	}
}
