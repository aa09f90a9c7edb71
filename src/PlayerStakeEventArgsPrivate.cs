using System.Xml.Linq;
using Network;

/// <summary>
/// The server asks this player to act (private code 15). CHECK tells whether a check is allowed;
/// CALL, BET and RAISE are the chips each move needs (0 when it is not allowed) and MAX the most
/// the player may put in.
/// </summary>
public class PlayerStakeEventArgsPrivate : PrivatePokerEventArgs
{
	/// <summary>
	/// For moves built on the client (the tutorial's scripted turns).
	/// </summary>
	public PlayerStakeEventArgsPrivate()
	{
	}

	public PlayerStakeEventArgsPrivate(XContainer _Node) : base(_Node)
	{
		XElement message = PrivateMessage(_Node);
		Check = message.GetBoolAttr("CHECK", false);
		Call = message.GetLongAttr("CALL", 0L);
		Bet = message.GetLongAttr("BET", 0L);
		Raise = message.GetLongAttr("RAISE", 0L);
		Max = message.GetLongAttr("MAX", 0L);
	}

	public PlayerStakeEventArgsPrivate(PlayerStakeEventArgsPrivate _Original) : base(_Original)
	{
		Check = _Original.Check;
		Call = _Original.Call;
		Bet = _Original.Bet;
		Raise = _Original.Raise;
		Max = _Original.Max;
	}

	public bool Check { get; set; }

	public long Call { get; set; }

	public long Bet { get; set; }

	public long Raise { get; set; }

	public long Max { get; set; }

	public override GameEventArgs Clone()
	{
		return new PlayerStakeEventArgsPrivate(this);
	}

	public override void Invoke()
	{
		EventSink.InvokePlayerStakePrivate(this);
	}
}
