using System;
using System.Collections.Generic;
using System.Linq;
using ChipsSystem;
using UnityEngine;

/// <summary>
/// Drives the three-card table's dealer: takes cards from the card store into the hands and lets
/// the dealer deal them, opens the dealer's hand, collects the cards, and queues the chip actions
/// (paying winners, storing lost bets) on the seats they concern.
/// </summary>
public class TCPokerDealerAnimator : MonoBehaviour
{
	private TCPoker m_Table;
	private TCPokerDealer m_Dealer;
	private CardStore m_CardStore;

	public void Init(TCPoker _Table, TCPokerDealer _Dealer, CardStore _CardStore)
	{
		m_Table = _Table;
		m_Dealer = _Dealer;
		m_CardStore = _CardStore;
		m_CardStore.Init();
	}

	/// <summary>
	/// Every hand gets its cards (face down while their values are unknown) and the dealer deals
	/// the seats in order, then himself.
	/// </summary>
	public void Deal(Func<DealCardsInfo[]> _Players, Func<DealCardsInfo> _Dealer, CardSet.CardBackStyle _BackStyle, Action _OnFinish = null)
	{
		List<Card>[] playersCards = { new List<Card>(), new List<Card>(), new List<Card>() };
		foreach (DealCardsInfo info in _Players())
		{
			List<Card> cards = TakeCards(info, _BackStyle);
			if (info.Hand.Place >= 0 && info.Hand.Place < playersCards.Length)
				playersCards[info.Hand.Place] = cards;
		}

		List<Card> dealerCards = TakeCards(_Dealer(), _BackStyle);
		m_Dealer.SetDiscardCardsBackStyle(_BackStyle);
		m_Dealer.DealAllCard(dealerCards, playersCards, _OnFinish);
	}

	/// <summary>
	/// The dealer's cards get their values and are turned over.
	/// </summary>
	public void OpenDealerCards(PlayerCardHand _Hand, CardInfo[] _Cards, Action _OnFinish)
	{
		List<Card> cards = _Hand.Cards.ToList();
		for (int i = 0; i < cards.Count && i < _Cards.Length; i++)
			cards[i].Info = _Cards[i];

		m_Dealer.OpenDealerCards(cards, _OnFinish);
	}

	public void WaitForDecision(Action _OnFinish)
	{
		m_Dealer.WaitForDecision(_OnFinish);
	}

	/// <summary>
	/// The cards on the table go to the discard piles; only hands holding cards count.
	/// </summary>
	public void ResetCards(IEnumerable<PlayerCardHand> _Hands, Action _OnFinish)
	{
		m_Dealer.ResetCards(_Hands.Where(_Hand => _Hand.CardsCount > 0).ToArray(), _OnFinish);
	}

	/// <summary>
	/// The dealer pays each cell of the seat its amount.
	/// </summary>
	public void Payout(PlayerAvatar _Player, int _Place, TCPokerDealerPayoutAction.PayoutInfo[] _Payouts)
	{
		_Player.AddAction(new TCPokerDealerPayoutAction(_Player, _Payouts, m_Table.CellsManager.GetPlayerCells(_Place).ToArray(),
			m_Dealer, m_Table.DealerTrays, null, ChipsInHandSound, PickupChipsSound));
	}

	/// <summary>
	/// The dealer takes the seat's lost bets to his trays.
	/// </summary>
	public void StoreChips(PlayerAvatar _Player, TCPokerCell[] _Cells)
	{
		_Player.AddAction(new TCPokerDealerStoreChipsAction(m_Dealer, m_Table.DealerTrays, _Player, _Cells, ChipsInHandSound, PickupChipsSound));
	}

	private void ChipsInHandSound(ChipsCountInfo _Count, Vector3 _Position)
	{
		m_Table.SoundStore.ChipsFromTraySound(_Count, _Position);
	}

	private void PickupChipsSound(ChipsCountInfo _Count, Vector3 _Position)
	{
		m_Table.SoundStore.PickupChipsSound(_Position);
	}

	/// <summary>
	/// Back to the start pose with every card returned to the store.
	/// </summary>
	public void HardReset()
	{
		m_Dealer.Reset();
		m_CardStore.HardReset();
	}

	private List<Card> TakeCards(DealCardsInfo _Info, CardSet.CardBackStyle _BackStyle)
	{
		List<Card> cards = new List<Card>();
		if (_Info.Hand == null || _Info.Cards == null)
			return cards;

		for (int i = 0; i < _Info.Cards.Length; i++)
		{
			Card card = m_CardStore.FetchCard(_Info.Cards[i]);
			card.SetBack(_BackStyle);
			_Info.Hand.AddCard(card, i);
			cards.Add(card);
		}
		return cards;
	}
}
