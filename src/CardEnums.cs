/// <summary>
/// Card suits and values; both start at 1, so Two is 2 and Ace is 14.
/// </summary>
public enum CardSuite
{
	Clubs = 1,
	Spades,
	Hearts,
	Diamonds,
	Joker,
	Yellow
}

public enum CardSuiteGroupType
{
	ALL,
	RED,
	BLACK,
	SPADES,
	CLUBS,
	HEARTS,
	DIAMONDS
}

public enum CardValue
{
	One = 1,
	Two,
	Three,
	Four,
	Five,
	Six,
	Seven,
	Eight,
	Nine,
	Ten,
	Jack,
	Queen,
	King,
	Ace,
	Joker,
	Yellow
}
