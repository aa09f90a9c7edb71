using System.Xml.Linq;

/// <summary>
/// Chip range a player may bring to a table of a category.
/// </summary>
public class Buyin
{
	public long MinBuyin;
	public long MaxBuyin;

	public Buyin()
	{
	}

	public Buyin(long _MinBuyin, long _MaxBuyin)
	{
		MinBuyin = _MinBuyin;
		MaxBuyin = _MaxBuyin;
	}

	/// <summary>
	/// Reads MIN_BUYIN and MAX_BUYIN; a missing maximum takes the minimum.
	/// </summary>
	public Buyin(XElement _Node)
	{
		MinBuyin = _Node.GetLongAttr("MIN_BUYIN", 0L);
		MaxBuyin = _Node.GetLongAttr("MAX_BUYIN", MinBuyin);
	}

	public override string ToString()
	{
		return Utility.TwoBetsString(MinBuyin, MaxBuyin);
	}
}
