/*
 * Event data for a player's bet, built from a player ID or a server XML node, copied by Clone and
 * dispatched by Invoke to EventSink.InvokeBet.
 */
using System.Xml.Linq;
using Network;

public delegate void BetEventHandler(BetEventArgs _Args);

public class BetEventArgs : CommonActionEventArgs
{
	public int PlayerID { get; set; } // Идентификатор игрока 

	public BetEventArgs(int NewPlayerID)
	{
		PlayerID = NewPlayerID;
	}

	/// <summary>
	/// A place opens the betting (code 19).
	/// </summary>
	public BetEventArgs(XContainer _Node) : base(_Node)
	{
		// Who is a member of the base class, set from the node there.
		PlayerID = Who;
	}

	public BetEventArgs(BetEventArgs _Original) : base(_Original)
	{
		PlayerID = _Original.PlayerID;
	}

	public override GameEventArgs Clone()
	{
		return new BetEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeBet(this);
	}
}
