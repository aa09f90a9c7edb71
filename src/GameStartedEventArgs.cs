/*
 * Event data for the start of a poker hand: the seat count and the dealer's place, read from the
 * server XML node, copied for Clone and sent to EventSink.InvokeGameStarted.
 */
using System.Xml.Linq;
using Network;

public delegate void GameStartedEventHandler(GameStartedEventArgs _Args);

public class GameStartedEventArgs : PokerEventArgs
{
	public int maxPlayers { get; private set; }

	public GameStartedEventArgs(int _MaxPlayers)
	{
		maxPlayers = _MaxPlayers;
	}

	/// <summary>
	/// A hand starts at the desk (code 2): MAXPLAYERS seats, DEALER is the dealer's place.
	/// </summary>
	public GameStartedEventArgs(XContainer _Node) : base(_Node)
	{
		XElement message = CommonMessage(_Node);
		maxPlayers = message.GetIntAttr("MAXPLAYERS", 0);
		// A missing DEALER attribute gives -1; a missing MAXPLAYERS gives 0.
		Dealer = message.GetIntAttr("DEALER", -1);
	}

	public GameStartedEventArgs(GameStartedEventArgs _Original) : base(_Original)
	{
		maxPlayers = _Original.maxPlayers;
		Dealer = _Original.Dealer;
	}

	/// <summary>
	/// The int constructor never sets this, so Dealer stays 0 there.
	/// </summary>
	public int Dealer { get; private set; }

	public override GameEventArgs Clone()
	{
		return new GameStartedEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeGameStarted(this);
	}
}
