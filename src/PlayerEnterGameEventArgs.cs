/*
 * A place-taken message: the player is parsed from the PLAYER child of the common message, clones
 * share that same player object, and Invoke hands the message to the event sink.
 */
using System.Xml.Linq;
using Network;

/// <summary>
/// A player takes a place (code 60); PLAYER is the player.
/// </summary>
public class PlayerEnterGameEventArgs : PokerEventArgs
{
	public PlayerEnterGameEventArgs(XContainer _Node) : base(_Node)
	{
		XElement message = CommonMessage(_Node);
		Player = new PokerPlayerInfo(message.Element("PLAYER"));
	}

	public PlayerEnterGameEventArgs(PlayerEnterGameEventArgs _Original) : base(_Original)
	{
		Player = _Original.Player;
	}

	public PokerPlayerInfo Player { get; private set; }

	public override GameEventArgs Clone()
	{
		return new PlayerEnterGameEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokePlayerEnterGame(this);
	}
}
