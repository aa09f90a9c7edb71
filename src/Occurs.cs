/// <summary>
/// How many times a node may occur in an XML reply: Min and Max are inclusive bounds checked by
/// ExtensionXElement.AssertQuantityElements.
/// </summary>
public class Occurs
{
	public static readonly Occurs ONLY_ONE = new Occurs(1, 1);
	public static readonly Occurs NO_MORE_THAN_ONE = new Occurs(0, 1);

	public Occurs(int _Min, int _Max)
	{
		Min = _Min;
		Max = _Max;
	}

	public int Min { get; private set; }
	public int Max { get; private set; }
}
