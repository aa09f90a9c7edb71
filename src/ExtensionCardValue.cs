/// <summary>
/// Names of card values: the short mark drawn on a card ("A", "K", "10", "2") and the full name
/// from the language sheet ("Ace", "Ten").
/// </summary>
public static class ExtensionCardValue
{
	public static string GetShortName(this CardValue _Value)
	{
		switch (_Value)
		{
			case CardValue.Jack:
				return "J";
			case CardValue.Queen:
				return "Q";
			case CardValue.King:
				return "K";
			case CardValue.Ace:
			case CardValue.One:
				return "A";
			case CardValue.Joker:
			case CardValue.Yellow:
				return "*";
		}
		return ((int)_Value).ToString();
	}

	public static string GetLongName(this CardValue _Value)
	{
		return Language.Get("CARD_VALUE_" + _Value.ToString().ToUpperInvariant(), false, _Value.ToString());
	}
}
