using System.Xml.Linq;
using Network;

/// <summary>
/// The game at the desk stops until enough players sit (code 70).
/// </summary>
public class GameSuspendedEventArgs : PokerEventArgs
{
	public GameSuspendedEventArgs(XContainer _Node) : base(_Node)
	{
		XElement message = CommonMessage(_Node);
		Players = message.GetIntAttr("PLAYERS", 0);
	}

	public GameSuspendedEventArgs(GameSuspendedEventArgs _Original) : base(_Original)
	{
		Players = _Original.Players;
	}

	public int Players { get; private set; }

	public override GameEventArgs Clone()
	{
		return new GameSuspendedEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeGameSuspended(this);
	}
}
