using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The blackjack table's human dealer. Each move sets a trigger on the dealer's animator with the
/// IK target it reaches for (a hand's card place, a seat), and reports back through the animation
/// events: a card or chips taken into the hand, staged on the table, and the return to the idle
/// pose, which ends the move. An instant move reports everything at once.
/// </summary>
public class BlackjackDealer : Dealer
{
	private const string IDLE_STATE = "StartPoseIdle";

	[SerializeField]
	private List<Transform> m_TakeChipsBones = new List<Transform>();

	/// <summary>
	/// The bones of the hand that takes chips from a seat, one chip a bone.
	/// </summary>
	public List<Transform> TakeChipsBones
	{
		get { return m_TakeChipsBones; }
	}

	#region Nested

	/// <summary>
	/// Names the IK target of one card place of a hand: the state mask gets the seat (from 1), the
	/// hand slot (1 unsplit, 2 and 3 for the halves of a split) and the card index.
	/// </summary>
	public class CardHandModifierDescriptor : IKAnimatorSetup.IModifierDescriptor
	{
		public CardHandModifierDescriptor(BlackjackDealerAnimator.HandDescriptor _Hand, int _CardIndex)
		{
			Hand = _Hand;
			CardIndex = _CardIndex;
		}

		public BlackjackDealerAnimator.HandDescriptor Hand { get; private set; }

		public int CardIndex { get; private set; }

		public string GetDescStringForModifier(string _Mask)
		{
			int slot = 1;
			if (Hand.IsSplitedHand())
				slot = Hand.Hands[0] == Hand.HandId ? 2 : 3;
			return string.Format(_Mask, Hand.PlaceIndex + 1, slot, CardIndex);
		}
	}

	#endregion

	#region Moves

	public void PrepareToDeal(Action _OnFinish)
	{
		Move("PrepareToDeal", null, false, _OnFinish);
	}

	/// <summary>
	/// Finishes at once when the dealer already stands idle.
	/// </summary>
	public void WaitForDecision(Action _OnFinish)
	{
		if (InState(IDLE_STATE))
		{
			if (_OnFinish != null)
				_OnFinish();
			return;
		}

		Move("WaitForDecision", null, false, _OnFinish);
	}

	public void IdleHand(BlackjackDealerAnimator.HandDescriptor _Hand, Action _OnFinish)
	{
		Move("IdleHand", new CardHandModifierDescriptor(_Hand, 0), false, _OnFinish);
	}

	/// <summary>
	/// Points at the hand whose turn it is.
	/// </summary>
	public void PointHand(BlackjackDealerAnimator.HandDescriptor _Hand, bool _Splited, bool _Instant, Action _OnFinish)
	{
		SetBool("Splited", _Splited);
		Move("PointHand", new CardHandModifierDescriptor(_Hand, 0), _Instant, _OnFinish);
	}

	public void Insurance(bool _Instant, Action _OnFinish)
	{
		Move("Insurance", null, _Instant, _OnFinish);
	}

	/// <summary>
	/// The dealer peeks under the hole card.
	/// </summary>
	public void ViewDealerCard(bool _Instant, Action _OnFinish)
	{
		Move("ViewDealerCard", null, _Instant, _OnFinish);
	}

	/// <summary>
	/// The hole card is turned: the closed card goes into the hand, and the opened one, which shows
	/// _Info, is placed.
	/// </summary>
	public void OpenDealerCard(CardInfo _Info, Card _Card, Card _OpenedCard, bool _Instant, Action _OnFinish)
	{
		if (_OpenedCard != null)
			_OpenedCard.Info = _Info;

		CarryCard(0, _Card, m_Card1TakeCallbacks, m_Card1StagedCallbacks, _Instant);
		Move("OpenDealerCard", null, _Instant, _OnFinish);
	}

	/// <summary>
	/// One of the first two cards of a hand goes from the shoe to its place. The dealer's second
	/// card is slid under the first, which the dealer holds meanwhile.
	/// </summary>
	public void Deal(Card _Card, Card _SplitCard, BlackjackDealerAnimator.HandDescriptor _Hand, int _CardIndex, bool _Instant, Action _OnFinish)
	{
		CarryCard(0, _Card, m_Card1TakeCallbacks, m_Card1StagedCallbacks, _Instant);
		if (_SplitCard != null)
			CarryCard(1, _SplitCard, m_Card2TakeCallbacks, m_Card2StagedCallbacks, _Instant);

		SetInteger("CardIndex", _CardIndex);
		Move(_SplitCard != null ? "DealUnder" : "Deal", new CardHandModifierDescriptor(_Hand, _CardIndex), _Instant, _OnFinish);
	}

	/// <summary>
	/// A further card for the hand; with _TakeAfterHit the dealer picks the hand's cards up again
	/// afterwards (a double down lays the card across).
	/// </summary>
	public void Hit(BlackjackDealerAnimator.HandDescriptor _Hand, int _CardIndex, Card _Card, bool _TakeAfterHit, bool _Instant, Action _OnFinish)
	{
		CarryCard(0, _Card, m_Card1TakeCallbacks, m_Card1StagedCallbacks, _Instant);
		SetInteger("CardIndex", _CardIndex);
		SetBool("TakeAfterHit", _TakeAfterHit);
		Move("Hit", new CardHandModifierDescriptor(_Hand, _CardIndex), _Instant, _OnFinish);
	}

	/// <summary>
	/// The pair of the seed hand is moved apart, one card into each new hand.
	/// </summary>
	public void Split(BlackjackDealerAnimator.HandDescriptor _Seed, BlackjackDealerAnimator.HandDescriptor _Hand1, BlackjackDealerAnimator.HandDescriptor _Hand2, Card _Card1, Card _Card2, Action _OnFinish)
	{
		CarryCard(0, _Card1, m_Card1TakeCallbacks, m_Card1StagedCallbacks, false);
		CarryCard(1, _Card2, m_Card2TakeCallbacks, m_Card2StagedCallbacks, false);
		m_Setup.ReserveModifier(new CardHandModifierDescriptor(_Hand1, 0));
		Move("Split", new CardHandModifierDescriptor(_Seed, 0), false, _OnFinish);
	}

	/// <summary>
	/// The cards of the given hands are collected into the discard box, hand by hand.
	/// </summary>
	public void ResetCards(BlackjackDealerAnimator.Hand[] _Hands, Action _OnFinish)
	{
		CollectHand(_Hands, 0, _OnFinish);
	}

	/// <summary>
	/// The dealer takes a lost bet from the seat; _OnTake runs when the chips are in the hand,
	/// _OnStage when they are laid down.
	/// </summary>
	public void TakeChips(List<Chip> _Chips, BlackjackDealerAnimator.HandDescriptor _Hand, Action _OnTake, Action _OnStage, Action _OnFinish, int _ChipsCount)
	{
		ChipsCount.Update(_ChipsCount, _ChipsCount);
		CarryChips(_OnTake, _OnStage, false);
		Move("TakeChips", new CardHandModifierDescriptor(_Hand, 0), false, _OnFinish);
	}

	/// <summary>
	/// Pays a won bet (or insurance) from the dealer's tray onto the hand's stack _StackIndex.
	/// </summary>
	public void MoveChipsWin(BlackjackDealerAnimator.HandDescriptor _Hand, int _PlaceIndex, List<Chip> _Chips, int _StackIndex, bool _Insurance, Action _OnFinish, Action _OnMoveStart, Action _OnMoveFinish)
	{
		MoveChips(_Insurance ? "PayInsurance" : "PayChips", _Hand, _Chips, _StackIndex, _OnFinish, _OnMoveStart, _OnMoveFinish);
	}

	/// <summary>
	/// Takes a lost bet (or insurance) from the hand's stack _StackIndex to the dealer's tray.
	/// </summary>
	public void MoveChipsLose(BlackjackDealerAnimator.HandDescriptor _Hand, int _PlaceIndex, List<Chip> _Chips, int _StackIndex, bool _Insurance, Action _OnFinish, Action _OnMoveStart, Action _OnMoveFinish)
	{
		MoveChips(_Insurance ? "TakeInsurance" : "TakeLoseChips", _Hand, _Chips, _StackIndex, _OnFinish, _OnMoveStart, _OnMoveFinish);
	}

	/// <summary>
	/// Moves half of a split pair's bet beside the second hand.
	/// </summary>
	public void SplitChips(BlackjackDealerAnimator.HandDescriptor _Hand, List<Chip> _Chips, int _PlaceIndex, Action _OnFinish, Action _OnMoveStart, Action _OnMoveFinish)
	{
		MoveChips("SplitChips", _Hand, _Chips, 0, _OnFinish, _OnMoveStart, _OnMoveFinish);
	}

	#endregion

	#region Helpers

	/// <summary>
	/// Sets the move going: the IK target is reserved before the trigger so it is ready when the
	/// animation starts, and the move ends on the next return to the idle pose.
	/// </summary>
	private void Move(string _Trigger, IKAnimatorSetup.IModifierDescriptor _Target, bool _Instant, Action _OnFinish)
	{
		if (_Instant)
		{
			if (_OnFinish != null)
				_OnFinish();
			return;
		}

		if (_Target != null)
			m_Setup.ReserveModifier(_Target);

		AddStateEnterCallback(IDLE_STATE, () =>
		{
			if (_OnFinish != null)
				_OnFinish();
		});
		Trigger(_Trigger);
	}

	/// <summary>
	/// The card shows in the dealer's hand from the take event and lies at its place from the
	/// stage event; an instant move places it at once.
	/// </summary>
	private void CarryCard(int _Index, Card _Card, List<Action> _Take, List<Action> _Staged, bool _Instant)
	{
		if (_Card == null || _Index >= m_Cards.Length)
			return;

		m_Cards[_Index] = _Card;
		if (_Instant)
		{
			PlaceCard(_Index);
			return;
		}

		_Take.Add(() => TakeCard(_Index));
		_Staged.Add(() => PlaceCard(_Index));
	}

	/// <summary>
	/// The staged callback is added only once the chips are taken, so a stage event left from an
	/// earlier move cannot end this one early.
	/// </summary>
	private void CarryChips(Action _OnTake, Action _OnStage, bool _Instant)
	{
		if (_Instant)
		{
			if (_OnTake != null)
				_OnTake();
			if (_OnStage != null)
				_OnStage();
			return;
		}

		m_Chips1TakeCallbacks.Add(_RightHand =>
		{
			if (_OnTake != null)
				_OnTake();
			m_Chips1StagedCallbacks.Add(_Right =>
			{
				if (_OnStage != null)
					_OnStage();
			});
		});
	}

	private void MoveChips(string _Trigger, BlackjackDealerAnimator.HandDescriptor _Hand, List<Chip> _Chips, int _StackIndex, Action _OnFinish, Action _OnMoveStart, Action _OnMoveFinish)
	{
		int count = _Chips != null ? _Chips.Count : 0;
		ChipsCount.Update(count, count);
		SetInteger("StackIndex", _StackIndex);
		CarryChips(_OnMoveStart, _OnMoveFinish, false);
		Move(_Trigger, new CardHandModifierDescriptor(_Hand, _StackIndex), false, _OnFinish);
	}

	private void CollectHand(BlackjackDealerAnimator.Hand[] _Hands, int _Index, Action _OnFinish)
	{
		if (_Index >= _Hands.Length)
		{
			if (_OnFinish != null)
				_OnFinish();
			return;
		}

		Move("CollectCards", new CardHandModifierDescriptor(_Hands[_Index].HandDesc, 0), false, () => CollectHand(_Hands, _Index + 1, _OnFinish));
	}

	#endregion
}
