/// <summary>
/// An abstract node type whose subclasses must supply the LinkToList flag.
/// </summary>
public abstract class UIBasePrivateView : UINode
{
	protected UIBasePrivateView()
	{
	}

	public abstract bool LinkToList { get; }
}
