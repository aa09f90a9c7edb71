using System.Xml.Linq;
using Network;

public delegate void BigBlindPrivateEventHandler(BigBlindEventArgsPrivate _Args);

/// <summary>
/// Variant of the big blind event with the minimum for the next bet; it can be passed wherever a
/// BigBlindEventArgs is expected.
/// </summary>
public class BigBlindEventArgsPrivate : BigBlindEventArgs
{
	public long NextMinimalBet
	{
		get;
		private set;
	}

	/// <summary>
	/// The shared fields go through the base constructor, so the two blind payloads cannot drift
	/// apart.
	/// </summary>
	public BigBlindEventArgsPrivate(int _DeskID, int _PlayerID, long _Value, long _NextMinimalBet)
		: base(_DeskID, _PlayerID, _Value)
	{
		NextMinimalBet = _NextMinimalBet;
	}

	/// <summary>
	/// The server asks this player to post the big blind (private code 5); NEXTMINBET is the
	/// smallest bet after it.
	/// </summary>
	public BigBlindEventArgsPrivate(XContainer _Node) : base(_Node, _Node.SelectSingleElement(PrivatePokerEventArgs.PRIVATE_MESSAGE_PATH))
	{
		NextMinimalBet = _Node.SelectSingleElement(PrivatePokerEventArgs.PRIVATE_MESSAGE_PATH).GetLongAttr("NEXTMINBET", 0L);
	}

	public BigBlindEventArgsPrivate(BigBlindEventArgsPrivate _Original) : base(_Original)
	{
		NextMinimalBet = _Original.NextMinimalBet;
	}

	public override GameEventArgs Clone()
	{
		return new BigBlindEventArgsPrivate(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeBigBlindPrivate(this);
	}
}
