/*
 * Parsing is left to CommonActionEventArgs; Clone copies through the copy constructor, and Invoke
 * passes this instance to EventSink.InvokeRaise.
 */
using System.Xml.Linq;
using Network;

/// <summary>
/// A place raises (code 17).
/// </summary>
public class RaiseEventArgs : CommonActionEventArgs
{
	public RaiseEventArgs(XContainer _Node) : base(_Node)
	{
	}

	public RaiseEventArgs(RaiseEventArgs _Original) : base(_Original)
	{
	}

	public override GameEventArgs Clone()
	{
		return new RaiseEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeRaise(this);
	}
}
