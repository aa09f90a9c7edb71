/*
 * A check carries only what the CommonActionEventArgs base parses; this class adds a Clone and
 * dispatches the event through EventSink.
 */
using System.Xml.Linq;
using Network;

/// <summary>
/// A place checks (code 18).
/// </summary>
public class CheckEventArgs : CommonActionEventArgs
{
	public CheckEventArgs(XContainer _Node) : base(_Node)
	{
	}

	public CheckEventArgs(CheckEventArgs _Original) : base(_Original)
	{
	}

	public override GameEventArgs Clone()
	{
		return new CheckEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeCheck(this);
	}
}
