using System.Xml.Linq;

/// <summary>
/// Base of the hold'em events sent to one player only, with the message at /R/P/P/M.
/// </summary>
public abstract class PrivatePokerEventArgs : PokerEventArgs
{
	public const string PRIVATE_MESSAGE_PATH = "/R/P/P/M";

	protected PrivatePokerEventArgs()
	{
	}

	protected PrivatePokerEventArgs(XContainer _Node) : base(_Node)
	{
	}

	protected PrivatePokerEventArgs(PrivatePokerEventArgs _Original) : base(_Original)
	{
	}

	/// <summary>
	/// The message element of a private event; throws when the message has none.
	/// </summary>
	protected static XElement PrivateMessage(XContainer _Node)
	{
		XElement message = _Node.SelectSingleElement(PRIVATE_MESSAGE_PATH);
		if (message == null)
			throw new System.Exception("Error in poker event format: Node " + PRIVATE_MESSAGE_PATH + " not found");
		return message;
	}
}
