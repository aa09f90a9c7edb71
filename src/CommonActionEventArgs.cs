using System.Xml.Linq;

/// <summary>
/// A betting move at the desk (blind, ante, call, raise, check, bet, fold). The message carries
/// WHO (the place), STATUS (1 when the move is asked of the place, 2 when it is made), LASTBET
/// (the chips of this move) and TOTALBET (the highest total stake of the betting round).
/// </summary>
public abstract class CommonActionEventArgs : PokerEventArgs
{
	public const int STATUS_REQUESTED = 1;
	public const int STATUS_DONE = 2;

	protected CommonActionEventArgs()
	{
	}

	protected CommonActionEventArgs(XContainer _Node) : this(_Node, CommonMessage(_Node))
	{
	}

	/// <summary>
	/// Reads the move from the given message element, so private messages share the layout.
	/// </summary>
	protected CommonActionEventArgs(XContainer _Node, XElement _Message) : base(_Node)
	{
		Who = _Message.GetIntAttr("WHO", -1);
		Status = _Message.GetIntAttr("STATUS", 0);
		LastBet = _Message.GetLongAttr("LASTBET", 0L);
		TotalBetAmount = _Message.GetLongAttr("TOTALBET", 0L);
	}

	protected CommonActionEventArgs(CommonActionEventArgs _Original) : base(_Original)
	{
		Who = _Original.Who;
		Status = _Original.Status;
		LastBet = _Original.LastBet;
		TotalBetAmount = _Original.TotalBetAmount;
	}

	public int Who { get; protected set; }

	public int Status { get; protected set; }

	public long LastBet { get; protected set; }

	public long TotalBetAmount { get; protected set; }

	public bool IsDone { get { return Status == STATUS_DONE; } }
}
