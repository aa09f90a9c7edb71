/*
 * Turns a poker hand combination into a localization key, and optionally into its translated text.
 * ToName picks the key and ToLocalizedName passes it to Language.Get.
 */
using UnityEngine;

public static class ExtensionCardCombination
{
	public static string ToName(this CardCombination _Combination, bool _Uppercase = false)
	{
		// Values not covered by the switch keep this fallback key.
		string loKey = "POKER_PLAYER_WINNER";
		switch (_Combination)
		{
			case CardCombination.HighCard:
				loKey = "POKER_PLAYER_HIGH_CARD";
				break;
			case CardCombination.Pair:
				loKey = "POKER_PLAYER_PAIR";
				break;
			case CardCombination.TwoPairs:
				loKey = "POKER_PLAYER_TWO_PAIRS";
				break;
			case CardCombination.ThreeOfKind:
				loKey = "POKER_PLAYER_THREE_OF_KIND";
				break;
			case CardCombination.Straight:
				loKey = "POKER_PLAYER_STRAIGHT";
				break;
			case CardCombination.Flush:
				loKey = "POKER_PLAYER_FLUSH";
				break;
			case CardCombination.FullHouse:
				loKey = "POKER_PLAYER_FULL_HOUSE";
				break;
			case CardCombination.FourOfKind:
				loKey = "POKER_PLAYER_FOUR_OF_KIND";
				break;
			case CardCombination.StraightFlush:
				loKey = "POKER_PLAYER_STRAIGHT_FLUSH";
				break;
			case CardCombination.FiveOfKind:
				loKey = "POKER_PLAYER_FIVE_OF_KIND";
				break;
			case CardCombination.RoyalFlush:
				loKey = "POKER_PLAYER_ROYAL_FLUSH";
				break;
		}
		// The suffix is added to whatever key was chosen, including the fallback. For example,
		// Flush with _Uppercase true gives "POKER_PLAYER_FLUSH_UPPER".
		if (_Uppercase)
		{
			loKey += "_UPPER";
		}
		return loKey;
	}

	public static string ToLocalizedName(this CardCombination _Combination, bool _Uppercase = false)
	{
		string loCombinationNameResource = ToName(_Combination, _Uppercase);
		return Language.Get(loCombinationNameResource);
	}
}
