/*
 * Carries a call action read from the server node; Clone copies it through the copy constructor,
 * and Invoke passes it to EventSink.
 */
using System.Xml.Linq;
using Network;

/// <summary>
/// A place calls (code 16).
/// </summary>
public class CallEventArgs : CommonActionEventArgs
{
	public CallEventArgs(XContainer _Node) : base(_Node)
	{
	}

	public CallEventArgs(CallEventArgs _Original) : base(_Original)
	{
	}

	public override GameEventArgs Clone()
	{
		return new CallEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeCall(this);
	}
}
