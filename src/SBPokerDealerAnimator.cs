using System;
using System.Collections.Generic;
using System.Linq;
using ChipsSystem;
using UnityEngine;

/// <summary>
/// Drives the SB table's dealer: takes cards from the card store into the hands and lets the
/// dealer deal them (three to each seat, two community cards or three with the lucky six), turns
/// the community cards one by one, collects the cards, and queues the chip actions on the seats.
/// WaitForActionsEnds waits for the card work it has started.
/// </summary>
public class SBPokerDealerAnimator : MonoBehaviour
{
	private const int LUCKY6_DEALER_CARDS = 3;

	private SBPoker m_Table;
	private SBPokerDealer m_Dealer;
	private CardStore m_CardStore;
	private int m_Running;
	private readonly List<Action> m_OnIdle = new List<Action>();

	public void Init(SBPoker _Table, SBPokerDealer _Dealer, CardStore _CardStore)
	{
		m_Table = _Table;
		m_Dealer = _Dealer;
		m_CardStore = _CardStore;
		m_CardStore.Init();
	}

	/// <summary>
	/// The seats are dealt one after the other, then the community cards.
	/// </summary>
	public void DealCards(Func<DealCardsInfo>[] _Players, Func<DealCardsInfo> _Dealer, CardSet.CardBackStyle _BackStyle, Action _OnFinish = null)
	{
		Begin();
		m_Dealer.SetDiscardCardsBackStyle(_BackStyle);
		DealNext(_Players, 0, _Dealer, _BackStyle, () => End(_OnFinish));
	}

	/// <summary>
	/// The community card at _Index gets its value and is turned over.
	/// </summary>
	public void OpenCard(PlayerCardHand _Hand, CardInfo _Card, int _Index, Action _OnFinish = null)
	{
		Card card = _Hand.GetCard(_Index);
		if (card == null)
		{
			if (_OnFinish != null)
				_OnFinish();
			return;
		}

		Begin();
		card.Info = _Card;
		bool lucky6 = _Hand.CardsCount == LUCKY6_DEALER_CARDS;
		// The animator's card columns: 0, 1, 2 for a lucky-six deal, else 1, 5, 9.
		int column = lucky6 ? _Index : _Index * 4 + 1;
		m_Dealer.OpenCard(_Index + 1, () => End(_OnFinish), new KeyValuePair<Card, int>(card, column));
	}

	public void ResetCards(PlayerCardHand[] _Players, PlayerCardHand _Dealer, Action _OnFinish = null)
	{
		Begin();
		m_Dealer.ResetCards(_Players.Concat(new[] { _Dealer }).Where(_Hand => _Hand.CardsCount > 0).ToArray(), () => End(_OnFinish));
	}

	public void WaitForDecision(Action _OnFinish)
	{
		m_Dealer.WaitForDecision(_OnFinish);
	}

	public void Payout(PlayerAvatar _Player, SBPokerDealerPayoutAction.PayoutInfo[] _Payouts)
	{
		_Player.AddAction(new SBPokerDealerPayoutAction(_Player, _Payouts, m_Dealer, m_Table.DealerTrays, null, ChipsInHandSound, PickupChipsSound));
	}

	public void StoreChips(PlayerAvatar _Player, SBPokerCell[] _Cells)
	{
		_Player.AddAction(new SBPokerDealerStoreChipsAction(m_Dealer, m_Table.DealerTrays, _Player, _Cells, ChipsInHandSound, PickupChipsSound));
	}

	/// <summary>
	/// _Action runs once the dealing, turning and collecting started here are over (at once if
	/// nothing runs).
	/// </summary>
	public void WaitForActionsEnds(Action _Action)
	{
		if (m_Running == 0)
			_Action();
		else
			m_OnIdle.Add(_Action);
	}

	public void HardReset()
	{
		m_Running = 0;
		m_OnIdle.Clear();
		m_Dealer.Reset();
		m_CardStore.HardReset();
	}

	private void DealNext(Func<DealCardsInfo>[] _Players, int _Index, Func<DealCardsInfo> _Dealer, CardSet.CardBackStyle _BackStyle, Action _OnFinish)
	{
		if (_Index < _Players.Length)
		{
			DealCardsInfo seat = _Players[_Index]();
			m_Dealer.DealCards(seat.Hand.Place, TakeCards(seat, _BackStyle), false,
				() => DealNext(_Players, _Index + 1, _Dealer, _BackStyle, _OnFinish));
			return;
		}

		DealCardsInfo dealer = _Dealer();
		m_Dealer.DealCards(dealer.Hand.Place, TakeCards(dealer, _BackStyle), dealer.Cards.Length == LUCKY6_DEALER_CARDS, _OnFinish);
	}

	private List<Card> TakeCards(DealCardsInfo _Info, CardSet.CardBackStyle _BackStyle)
	{
		List<Card> cards = new List<Card>();
		for (int i = 0; _Info.Cards != null && i < _Info.Cards.Length; i++)
		{
			Card card = m_CardStore.FetchCard(_Info.Cards[i]);
			card.SetBack(_BackStyle);
			_Info.Hand.AddCard(card, i);
			cards.Add(card);
		}
		return cards;
	}

	private void Begin()
	{
		m_Running++;
	}

	private void End(Action _OnFinish)
	{
		if (_OnFinish != null)
			_OnFinish();

		m_Running = Math.Max(0, m_Running - 1);
		if (m_Running > 0)
			return;

		List<Action> waiting = new List<Action>(m_OnIdle);
		m_OnIdle.Clear();
		foreach (Action action in waiting)
			action();
	}

	private void ChipsInHandSound(ChipsCountInfo _Count, Vector3 _Position)
	{
		m_Table.SoundStore.ChipsFromTraySound(_Count, _Position);
	}

	private void PickupChipsSound(ChipsCountInfo _Count, Vector3 _Position)
	{
		m_Table.SoundStore.PickupChipsSound(_Position);
	}
}
