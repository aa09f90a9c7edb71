/*
 * Event data for a posted big blind: desk, player place and value, read from a server XML node,
 * copied for Clone and handed to EventSink.InvokeBigBlind.
 */
using System.Xml.Linq;
using Network;

public delegate void BigBlindEventHandler(BigBlindEventArgs _Args);

public class BigBlindEventArgs : CommonActionEventArgs
{
	public int DeskID
	{
		get;
		private set;
	}
	
	public int PlayerID
	{
		get;
		private set;
	}

	public long Value
	{
		get;
		private set;
	}

	public BigBlindEventArgs(int _DeskID, int _PlayerID, long _Value)
	{
		DeskID = _DeskID;
		PlayerID = _PlayerID;
		Value = _Value;
	}

	/// <summary>
	/// Big blind posted at the desk (code 5): the place is the player, the blind its value.
	/// </summary>
	public BigBlindEventArgs(XContainer _Node) : this(_Node, CommonMessage(_Node))
	{
	}

	/// <summary>
	/// The message element is a separate parameter so that a subclass such as
	/// BigBlindEventArgsPrivate can read the same fields from its private message instead of the
	/// common one.
	/// </summary>
	protected BigBlindEventArgs(XContainer _Node, XElement _Message) : base(_Node, _Message)
	{
		DeskID = (int)TableID;
		PlayerID = Who;
		Value = LastBet;
	}

	public BigBlindEventArgs(BigBlindEventArgs _Original) : base(_Original)
	{
		DeskID = _Original.DeskID;
		PlayerID = _Original.PlayerID;
		Value = _Original.Value;
	}

	public override GameEventArgs Clone()
	{
		return new BigBlindEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeBigBlind(this);
	}
}
