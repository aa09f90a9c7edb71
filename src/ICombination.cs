/// <summary>
/// Poker hand ranks from FiveOfKind down to HighCard, with None first, and the highlight, dim and
/// scaling calls of a card in a combination.
/// </summary>
public enum CardCombination
{
	None,
	FiveOfKind,
	RoyalFlush,
	StraightFlush,
	FourOfKind,
	FullHouse,
	Flush,
	Straight,
	ThreeOfKind,
	TwoPairs,
	Pair,
	HighCard,
}

public interface ICombinationCard
{
	void EnableHighlight();
	void DisableHighlight();
	void EnableDim();
	void DisableDim();
	void StartAnimatedScaling();
	void StopAnimatedScaling();
	void Remove();
}
