/*
 * Gives each card suit a sort position from 0 for Spades to 4 for Joker; any other value returns
 * -1.
 */
using UnityEngine;

public static class ExtensionCardSuite
{
	public static int GetOrder(this CardSuite _Suite)
	{
		switch (_Suite)
		{
			case CardSuite.Spades:
				return 0;
			case CardSuite.Hearts:
				return 1;
			case CardSuite.Diamonds:
				return 2;
			case CardSuite.Clubs:
				return 3;
			case CardSuite.Joker:
				return 4;
		}
		return -1;
	}
}
