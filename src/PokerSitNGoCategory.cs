using System.Xml.Linq;

/// <summary>
/// A poker Sit&amp;Go desk type: its buy-in and fee, and the chips (and, in a weekly tournament,
/// the points) the first three places win. Sorted by buy-in.
/// </summary>
public class PokerSitNGoCategory : PokerCategory, ITournamentCategory
{
	public long TournamentBuyIn { get; set; }

	public long TournamentFee { get; set; }

	/// <summary>
	/// Weekly tournament points of the first three places.
	/// </summary>
	public long[] WeeklyTnPointsAward;

	private long[] m_PlaceAward;

	public override long SortValue
	{
		get { return TournamentBuyIn; }
	}

	public PokerSitNGoCategory(XElement _Category) : base(_Category)
	{
		TournamentBuyIn = _Category.GetLongAttr("TN_BUYIN", 0L);
		TournamentFee = _Category.GetLongAttr("TN_FEE", 0L);
		m_PlaceAward = new long[]
		{
			_Category.GetLongAttr("TN_FIRST", 0L),
			_Category.GetLongAttr("TN_SECOND", 0L),
			_Category.GetLongAttr("TN_THIRD", 0L)
		};
		WeeklyTnPointsAward = new long[]
		{
			_Category.GetLongAttr("WTN_FIRST", 0L),
			_Category.GetLongAttr("WTN_SECOND", 0L),
			_Category.GetLongAttr("WTN_THIRD", 0L)
		};
	}

	/// <summary>
	/// Takes a zero-based place; 0 outside the paid places.
	/// </summary>
	public long PlaceAward(int _Place)
	{
		return _Place >= 0 && _Place < m_PlaceAward.Length ? m_PlaceAward[_Place] : 0L;
	}
}
