using System.Xml.Linq;

/// <summary>
/// A winning hand as the server reports it in a COST node: COMBINATION names the CardCombination,
/// CARD children are the cards that make it.
/// </summary>
public class WinnerCost
{
	public CardCombination Combination;
	public CardInfo[]      Cards = new CardInfo[0];

	public WinnerCost()
	{
	}

	public WinnerCost(XElement _Cost)
	{
		Combination = _Cost.GetEnumAttr("COMBINATION", CardCombination.None, true);
		Cards       = CardInfo.ParseAll(_Cost.Elements("CARD"));
	}

	/// <summary>
	/// Null for a missing node.
	/// </summary>
	public static WinnerCost Parse(XElement _Cost)
	{
		return _Cost == null ? null : new WinnerCost(_Cost);
	}

	public WinnerCost Clone()
	{
		return new WinnerCost { Combination = Combination, Cards = CardInfo.Clone(Cards) };
	}
}
