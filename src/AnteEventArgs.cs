using System.Xml.Linq;
using Network;

/// <summary>
/// Ante posted at the desk (code 40).
/// </summary>
public class AnteEventArgs : CommonActionEventArgs
{
	public AnteEventArgs(XContainer _Node) : base(_Node)
	{
	}

	public AnteEventArgs(AnteEventArgs _Original) : base(_Original)
	{
	}

	public override GameEventArgs Clone()
	{
		return new AnteEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeAnte(this);
	}
}
