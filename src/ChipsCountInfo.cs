/// <summary>
/// How many chips a hand carries and how many lie where it puts them; chip sounds are picked by
/// these counts, and the text of the info names the sound's count variant.
/// </summary>
public class ChipsCountInfo
{
	public ChipsCountInfo() { }

	public ChipsCountInfo(int _ChipsInHandCount)
	{
		Update(_ChipsInHandCount);
	}

	public ChipsCountInfo(int _ChipsInHandCount, int _ChipsOnTable)
	{
		Update(_ChipsInHandCount, _ChipsOnTable);
	}

	public int ChipsInHandCount { get; private set; }

	public int ChipsOnTable { get; private set; }

	/// <summary>
	/// A new hand count; the count on the table stays.
	/// </summary>
	public void Update(int _ChipsInHandCount)
	{
		ChipsInHandCount = _ChipsInHandCount;
	}

	public void Update(int _ChipsInHandCount, int _ChipsOnTable)
	{
		ChipsInHandCount = _ChipsInHandCount;
		ChipsOnTable = _ChipsOnTable;
	}

	public void Reset()
	{
		Update(0, 0);
	}

	/// <summary>
	/// The chips in hand, e.g. "3" for the clip "ChipsFromTray_Chips3".
	/// </summary>
	public override string ToString()
	{
		return ChipsInHandCount.ToString();
	}
}
