/*
 * Adds no fields of its own: both constructors pass straight to CommonActionEventArgs, Clone
 * copies through the copy constructor, and Invoke hands the event to EventSink.InvokeFold.
 */
using System.Xml.Linq;
using Network;

/// <summary>
/// A place folds (code 20).
/// </summary>
public class FoldEventArgs : CommonActionEventArgs
{
	public FoldEventArgs(XContainer _Node) : base(_Node)
	{
	}

	public FoldEventArgs(FoldEventArgs _Original) : base(_Original)
	{
	}

	public override GameEventArgs Clone()
	{
		return new FoldEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeFold(this);
	}
}
