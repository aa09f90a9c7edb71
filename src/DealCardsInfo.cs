/// <summary>
/// Pairs one player's card hand with the card infos dealt to it.
/// </summary>
public struct DealCardsInfo
{
	public PlayerCardHand Hand;
	public CardInfo[] Cards;

	public DealCardsInfo(PlayerCardHand _Hand, CardInfo[] _Cards)
	{
		Hand = _Hand;
		Cards = _Cards;
	}
}
