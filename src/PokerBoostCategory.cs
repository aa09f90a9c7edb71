using System.Xml.Linq;

/// <summary>
/// A boost tournament desk type: buy-in, fee and the largest pot it can reach, which goes to the
/// winner. Sorted by buy-in.
/// </summary>
public class PokerBoostCategory : PokerCategory, ITournamentCategory
{
	public long TournamentBuyIn { get; set; }

	public long TournamentFee { get; set; }

	public long MaxPot;

	public override long SortValue
	{
		get { return TournamentBuyIn; }
	}

	public PokerBoostCategory(XElement _Category) : base(_Category)
	{
		TournamentBuyIn = _Category.GetLongAttr("TN_BUYIN", 0L);
		TournamentFee = _Category.GetLongAttr("TN_FEE", 0L);
		MaxPot = _Category.GetLongAttr("MAX_POT", 0L);
	}

	/// <summary>
	/// The winner takes the pot, at most MaxPot; the other places get nothing.
	/// </summary>
	public long PlaceAward(int _Place)
	{
		return _Place == 0 ? MaxPot : 0L;
	}
}
