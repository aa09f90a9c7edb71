/*
 * Sound hooks for a blackjack table: chips moving between tray, hand, dealer and player, cards
 * dealt, opened and collected, splits, insurance and wins. Most take the GameObject the sound
 * belongs to.
 */
using UnityEngine;

public interface IBjDj
{
	void BetSound(GameObject _Go, int _Count);
	void StackSound(int _ChipNum);
	void PutOneChipInTray(GameObject _Go);
	void ChipsInHandSound(GameObject _Go);
	void ChipsRestakeSound(GameObject _Go);
	/// <summary>
	/// The flag marks whether the moved chips are insurance chips.
	/// </summary>
	void MoveChipsToDealerSound(GameObject _Go, bool _Insurance);
	void MoveChipsToPlayerSound(GameObject _Go, bool _Insurance);
	void MoveChipsSplitSound(GameObject _Go);

	void GetCardSound(GameObject _Go);
	void PutCardSound(GameObject _Go);
	void GetClosedCardSound(GameObject _Go);
	void OpenDealerCardSound(GameObject _Go);

	void SplitSound(GameObject _Go);
	void DealersAceSound(GameObject _Go);
	void DealerInsureSound(GameObject _Go);

	void CollectCardsSound(GameObject _Go);
	void DeckCardSound(GameObject _Go);

	void SimpleWinSound();
	void ChipsComeSound();
}
