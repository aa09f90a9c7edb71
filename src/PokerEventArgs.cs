using System.Xml.Linq;
using Network;

/// <summary>
/// Base of the hold'em events that every player at the desk receives. The server sends them as
/// /R/R@DESKID with the message at /R/P/C/M (its CODE names the event).
/// </summary>
public abstract class PokerEventArgs : GameEventArgs
{
	public const string COMMON_MESSAGE_PATH = "/R/P/C/M";

	protected PokerEventArgs()
	{
	}

	protected PokerEventArgs(XContainer _Node) : base(_Node)
	{
	}

	protected PokerEventArgs(PokerEventArgs _Original) : base(_Original)
	{
	}

	/// <summary>
	/// The message element of a common event; throws when the message has none.
	/// </summary>
	protected static XElement CommonMessage(XContainer _Node)
	{
		XElement message = _Node.SelectSingleElement(COMMON_MESSAGE_PATH);
		if (message == null)
			throw new System.Exception("Error in poker event format: Node " + COMMON_MESSAGE_PATH + " not found");
		return message;
	}
}
