/*
 * Reads a roulette sit-and-go category from an XML element: buy-in, fee, money and rounds from its
 * attributes, and first and second place awards from a REWARDS child. The buy-in doubles as the
 * sort key.
 */
using System.Xml.Linq;

public class RouletteSitNGoCategory : RouletteCategory, ITournamentCategory, ICategory
{
	public long TournamentBuyIn
	{
		get;
		set;
	}

	public long TournamentFee
	{
		get;
		set;
	}

	public int Rounds;

	public long Money;

	private long[] m_PlaceAward;

	public override long SortValue
	{
		get
		{
			return TournamentBuyIn;
		}
	}

	public RouletteSitNGoCategory(XElement _Category)
		: base(_Category)
	{
		TournamentBuyIn = _Category.GetLongAttr("TN_BUYIN");
		TournamentFee = _Category.GetLongAttr("TN_FEE");
		Money = _Category.GetLongAttr("MONEY");
		Rounds = _Category.GetIntAttr("ROUNDS");
		XElement rewardsNode = _Category.SelectSingleElement("/REWARDS");
		m_PlaceAward = new long[2]
		{
			rewardsNode.GetLongAttr("TN_FIRST"),
			rewardsNode.GetLongAttr("TN_SECOND")
		};
	}

	/// <summary>
	/// Place is zero-based: 0 gives the first-place award, 1 the second, and any other index gives
	/// 0.
	/// </summary>
	public long PlaceAward(int _Place)
	{
		if (_Place < 0 || _Place >= m_PlaceAward.Length)
		{
			return 0L;
		}
		return m_PlaceAward[_Place];
	}
}
