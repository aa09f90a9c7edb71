using System.Xml.Linq;
using Network;

/// <summary>
/// Small blind posted at the desk (code 4).
/// </summary>
public class SmallBlindEventArgs : CommonActionEventArgs
{
	public SmallBlindEventArgs(XContainer _Node) : base(_Node)
	{
	}

	public SmallBlindEventArgs(SmallBlindEventArgs _Original) : base(_Original)
	{
	}

	public override GameEventArgs Clone()
	{
		return new SmallBlindEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeSmallBlind(this);
	}
}
