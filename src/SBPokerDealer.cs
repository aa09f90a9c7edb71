/*
 * Drives the dealer's animator for chip and card actions at a table with three player places plus
 * the dealer's hand. Each public action sets animator parameters, reserves an IK modifier
 * descriptor naming the target cell or tray, queues callbacks in the take or staged lists or on
 * animator state entry, and fires a trigger. Cards reach the animation by being written into
 * m_Cards slots before TakeCard runs. Sound events from DealerAnimationEvents are re-raised as
 * public events carrying the hand's chip point and the current chip count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SBPokerDealer : Dealer
{
	private static readonly string 	PAYCHIPS_SHORT_LHAND_LAYER 	= "PayChips_ShortPose_L";
	private static readonly string	PAYCHIPS_SHORT_RHAND_LAYER 	= "PayChips_ShortPose_R";
	private static readonly string 	STORECHIPS_HAND_LAYER		= "StoreChips_Pose";

	/// <summary>
	/// Names passed to AddStateEnterCallback; the {0} in DealCards is filled with a 1-based place
	/// number.
	/// </summary>
	private static class StateNames
	{
		public static readonly string StartPoseIdle 	= "StartPoseIdle";
		public static readonly string TakeCardsFromShuffle 	= "TakeCardsFromShuffle";
		public static readonly string PullCard 	= "PullOneCard";
		public static readonly string DealCards = "DealCards_P{0}";
		public static readonly string DealCardsDealer = "DealCards_D";
	}

	/// <summary>
	/// The {0} in DealCards is the 1-based place; in OpenCards it is the index given to OpenCard.
	/// </summary>
	private static class TriggerNames
	{
		public static readonly string WaitForDecision = "WaitForDecision";
		public static readonly string StartDeal = "StartDeal";
		public static readonly string PullCard 	= "PullCard";
		public static readonly string DealCards = "DealCards_P{0}";
		public static readonly string DealCardsDealer = "DealCards_D";
		public static readonly string OpenCards = "OpenCards_{0}";
		public static readonly string StoreChips = "StoreChips";
		public static readonly string DropChips = "DropChips";
		public static readonly string PayChips = "PayChips";
		public static readonly string TakeChipsFromTray = "TakeChipsFromTray";
	}

	//===========================================================================
	//===========================================================================
	public class WinStackModifierDescriptor : IKAnimatorSetup.IModifierDescriptor
	{
		private readonly SBPokerCell m_Cell;
		private readonly int m_StackIndex;

		public WinStackModifierDescriptor(SBPokerCell _Cell, int _StackIndex)
		{
			m_Cell = _Cell;
			m_StackIndex = _StackIndex;
		}

		/// <summary>
		/// Fills the mask with the 1-based place, the cell type as an integer and the stack index;
		/// place 0, stack 2 gives 1, type, 2.
		/// </summary>
		public string GetDescStringForModifier(string _Mask)
		{
			return Utility.StringFormat(_Mask, m_Cell.Place+1, (int)m_Cell.Type, m_StackIndex);
		}
	}

	public class CellModifierDescriptor : IKAnimatorSetup.IModifierDescriptor
	{
		private readonly SBPokerCell m_Cell;

		public CellModifierDescriptor(SBPokerCell _Cell)
		{
			m_Cell = _Cell;
		}

		/// <summary>
		/// Unlike the win-stack descriptor, the place is passed here 0-based.
		/// </summary>
		public string GetDescStringForModifier(string _Mask)
		{
			return Utility.StringFormat(_Mask, m_Cell.Place, (int)m_Cell.Type);
		}
	}

	//===========================================================================
	//===========================================================================
	public SBPokerDealer()
	{
	}

	//===========================================================================
	// Fields
	//===========================================================================
	public event Action<string, Transform, ChipsCountInfo> 	OnLeftHandChipSound;
	/// <summary>
	/// Raised from the animation's hand-sound events with the track, that hand's chip point and the
	/// current chip count.
	/// </summary>
	public event Action<string, Transform, ChipsCountInfo> 	OnRightHandChipSound;
	public event Action<int, Transform> 					OnCollectOneCardSound;
	public event Action										OnShuffleMachineTapped;
	public event Action 									OnDiscardCardsTaken;
	public event Action 									OnDiscardCardsPlaced;

	//===========================================================================
	//===========================================================================
	protected override void Start()
	{
		base.Start();

		DealerAnimationEvents events = GetEvents<DealerAnimationEvents>();

		// These subscriptions are removed in OnDestroy, so the two sets of handlers must stay in
		// step.
		events.OnPlayOnRightHandSound += OnPlayOnRightHandSound;
		events.OnPlayOnLeftHandSound += OnPlayOnLeftHandSound;
		events.OnCollectOneCardSound += OnPlayCollectOneCardSound;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		DealerAnimationEvents events = GetEvents<DealerAnimationEvents>();

		events.OnPlayOnRightHandSound -= OnPlayOnRightHandSound;
		events.OnPlayOnLeftHandSound -= OnPlayOnLeftHandSound;
		events.OnCollectOneCardSound -= OnPlayCollectOneCardSound;
	}

	public void TakePlayerChips(SBPokerCell _Cell, int _ChipsCount, Action<bool> _OnTakeChips)
	{
		// The count is updated before the trigger, so sound events raised during this animation
		// carry this amount.
		ChipsCount.Update(_ChipsCount);

		// Queued in the take list; the flag passed in tells which hand took the chips.
		m_Chips1TakeCallbacks.Add((bool _RightHand)=>
		{
			if (_OnTakeChips != null)
				_OnTakeChips(_RightHand);
		});

		m_Setup.ReserveModifier(new CellModifierDescriptor(_Cell));

		SetInteger("Place", _Cell.Place);
		Trigger(TriggerNames.StoreChips);
	}

	public void DropChipsToTray(int _TrayIndex, int _ChipsCount, Action _OnStageChips)
	{
		ChipsCount.Update(_ChipsCount);

		// Once the chips are staged, the dealer is sent back toward the decision pose before the
		// caller is told.
		m_Chips1StagedCallbacks.Add((bool _RightHand)=>
		{
			Trigger(TriggerNames.WaitForDecision);

			if (_OnStageChips != null)
				_OnStageChips();
		});

		m_Setup.ReserveModifier(new DealerTrayModifierDescriptor(_TrayIndex));
		Trigger(TriggerNames.DropChips);
	}

	public void PayPlayerChips(WinStackModifierDescriptor _WinStackDescriptor, Action<bool> _OnStageChips)
    {
        m_Setup.ReserveModifier(_WinStackDescriptor);

        Trigger(TriggerNames.PayChips);
		
		// When staged, the short pay-chips layer of the hand holding the chips fades to zero over
		// 0.3 seconds.
		m_Chips1StagedCallbacks.Add((bool _RightHand)=>
        {
            Trigger(TriggerNames.WaitForDecision);

            int layer = m_DealerAnimator.GetLayerIndex(_RightHand? PAYCHIPS_SHORT_RHAND_LAYER : PAYCHIPS_SHORT_LHAND_LAYER);

            SetLayerWeight(layer, 0f, 0.3f);

	        if (_OnStageChips != null)
		        _OnStageChips(_RightHand);
        });
    }

	public void TakeChipsFromTray(bool _Close, int _Place, int _ChipsCount, int _TrayIndex, Action<bool> _OnTakeChips, Action<bool> _OnStageChips)
	{
		SetBool("PayChips_PLAY", _Close);
		m_Setup.ReserveModifier(new DealerTrayModifierDescriptor(_TrayIndex));

		m_Chips1TakeCallbacks.Add((bool _RightHand)=>
		{
			if (_OnTakeChips != null)
				_OnTakeChips(_RightHand);
		});

		// Chips scale to a 0.001–1 height: 6 chips give 0.5, and 12 or more give 1. The short-pose
		// layer later gets 1 minus this, so 6 chips give 0.5 and none give 0.999.
		float weight = Mathf.Clamp(_ChipsCount / 12f, 0.001f, 1f);

		m_Chips1StagedCallbacks.Add((bool _RightHand)=>
		{
			int layer = m_DealerAnimator.GetLayerIndex(_RightHand ? PAYCHIPS_SHORT_RHAND_LAYER : PAYCHIPS_SHORT_LHAND_LAYER);

			SetLayerWeight(layer, 1f - weight);

			if (_OnStageChips != null)
                _OnStageChips(_RightHand);
        });

		SetInteger("Place", _Place);
        SetFloat("PayChips_Height", weight);
		Trigger(TriggerNames.TakeChipsFromTray);
	}

	public void DealCards(int _PlaceIndex, List<Card> _Cards, bool _Lucky6, Action _OnFinish)
	{
		// With no cards the callback runs at once and no animation starts.
		if (_Cards == null || _Cards.Count <= 0)
		{
			if (_OnFinish != null)
				_OnFinish();

			return;
		}

		// Cards are hidden and set non-static until the deal animation takes them.
		foreach (var card in _Cards) 
		{
			card.Static = false;
			card.gameObject.SetActive(false);
		}

		// Cards are first pulled one by one, then the deal trigger fires; place -1 means the
		// dealer.
		PullCards(_Cards, ()=>
		{
			bool dealer = _PlaceIndex == -1;
			string stateName = !dealer
				? string.Format(StateNames.DealCards, _PlaceIndex + 1)
				: StateNames.DealCardsDealer;

			string triggerName = !dealer
				? string.Format(TriggerNames.DealCards, _PlaceIndex + 1)
				: TriggerNames.DealCardsDealer;

			// Only the dealer's deal has a Lucky 6 variant, such as DealCards_D_L6; a player at
			// place 0 uses DealCards_P1.
			if (dealer && _Lucky6)
			{
				stateName += "_L6";
				triggerName += "_L6";
			}

			AddStateEnterCallback(stateName, ()=>
			{
				ResetCardMeshes();

				for (int i = 0; i < _Cards.Count; i++) 
				{
					// Slot mapping: with _Lucky6 set, card i uses slot i; otherwise the dealer's
					// three cards go to 1, 5 and 9, and a player's go to 2, 3 and 4.
					int index = _Lucky6? i : dealer? i*4+1 : i+2; // col from animator controller

					m_Cards[index] = _Cards[i];
					TakeCard(index); // i <=> col from animator controller
				}

				if (_OnFinish != null)
					_OnFinish();
			});

			Trigger(triggerName);
		});
	}

	public void OpenCard(int _Index, Action _OnFinish, params KeyValuePair<Card, int>[] _Cards)
	{
		// Each pair maps a card to the m_Cards slot the open animation uses; the callback fires on
		// returning to the idle pose.
		foreach (var card in _Cards)
			m_Cards[card.Value] = card.Key;

		Trigger(string.Format(TriggerNames.OpenCards, _Index));

		AddStateEnterCallback(StateNames.StartPoseIdle, _OnFinish);
	}

	public void SetGripLoseChipsWeight(float _MaxHandRange, float _Duration = 0.4f)
    {
        int layer = m_DealerAnimator.GetLayerIndex(STORECHIPS_HAND_LAYER);

        // Raises the store-chips layer to _MaxHandRange and back down to zero within the duration.
        UpDownLayerWeight(layer, _MaxHandRange, 0f, _Duration);
    }

	public void ResetCards(PlayerCardHand[] _PlayersCardHands, Action _OnFinish)
	{
		// The flags record which of places 0 to 2 and the dealer (-1) have a hand in the array.
		bool p1 = false, p2 = false, p3 = false, dealer = false;

		foreach (var playerCardHand in _PlayersCardHands) 
		{
			p1 |= playerCardHand.Place == 0;
			p2 |= playerCardHand.Place == 1;
			p3 |= playerCardHand.Place == 2;
			dealer |= playerCardHand.Place == -1;
		}

		// With no known place there is nothing to collect, so it finishes at once.
		if (!p1 && !p2 && !p3 && !dealer)
		{
			if (_OnFinish != null)
				_OnFinish();

			return;
		}

		m_DealerAnimator.SetBool("P1_HasCards", p1);
		m_DealerAnimator.SetBool("P2_HasCards", p2);
		m_DealerAnimator.SetBool("P3_HasCards", p3);
		m_DealerAnimator.SetBool("D_HasCards", dealer);

		m_CardsFollowMap = new Dictionary<Card, Transform>();
		Card lastCardInDeck = null;

		string startTriggerName = "TakeCards_";
		// Collection starts from the highest occupied place: P3 if present, else P2, then P1, then
		// the dealer.
		startTriggerName += (p3 ? "P3" : (p2 ? "P2" : (p1 ? "P1" : "D")));

		AddStateEnterCallback(startTriggerName, ()=>
		{
			string nodePattern = "Pl{0}_{1}_C0{2}";

			foreach (var handInfo in _PlayersCardHands)
			{
				foreach (var card in handInfo.Cards)
				{
					// Node names follow Pl{place}_{col}_C0{index}: the second card of place 0
					// gives Pl1_3_C005, and the dealer's first card gives Pl4_1_C004.
					int cardIndex = handInfo.GetCardIndex(card) + 4;
					string indexString = cardIndex.ToString("00");
					int placeCol = handInfo.Place >= 0 ? 3 : 1;
					string handPlaceString = handInfo.Place >= 0 ? (handInfo.Place + 1).ToString() : "4";
					string handTransformName = string.Format(nodePattern, handPlaceString, placeCol, indexString);

					// A card without a matching node is logged and left out of the follow map, so
					// it is neither tracked nor utilized later.
					if (!m_ResetCardNodes.ContainsKey(handTransformName))
					{
						Print.LogError("No transform for card reset place: " + handTransformName);
						continue;
					}

					Transform cardTransform = m_ResetCardNodes[handTransformName];

					m_CardsFollowMap.Add(card, cardTransform);
					card.Static = true;
				}

				// The last card of the first hand that yields one is kept, to be handed to slot 0
				// later.
				if (lastCardInDeck == null)
					lastCardInDeck = handInfo.GetCard(handInfo.CardsCount-1);
			}

			// Hands are reset only after their cards are mapped, since the loop above reads their
			// card indices.
			foreach (var playerCardHand in _PlayersCardHands)
				playerCardHand.Reset(false);
		});

		Trigger("ResetCards");

		// When the card is staged, every followed card except the kept one is utilized, the map is
		// dropped, and the kept card is taken into slot 0.
		m_Card1StagedCallbacks.Add(()=>
		{
			foreach (var trackCard in m_CardsFollowMap.Keys)
				if (trackCard != lastCardInDeck)
					trackCard.Utilize();

			m_CardsFollowMap = null;

			m_Cards[0] = lastCardInDeck;

			TakeCard(0);
		});

		AddStateEnterCallback(StateNames.StartPoseIdle, () =>
		{
			if (_OnFinish != null)
				_OnFinish();
		});
	}

	public void WaitForDecision(Action _OnFinish)
	{
		// If the dealer is already idle, it reports at once without touching the triggers.
		if (InState(StateNames.StartPoseIdle))
		{
			if (_OnFinish != null)
				_OnFinish();

			return;
		}

		ResetTriggers();

		AddStateEnterCallback(StateNames.StartPoseIdle, () =>
		{
			Print.Log("WaitForDecision stage enter");
			if (_OnFinish != null)
				_OnFinish();
		});

		Trigger(TriggerNames.WaitForDecision, true);
	}

	private void PullCards(List<Card> _Cards, Action _OnFinish)
	{
		if (_Cards == null || _Cards.Count < 1)
		{
			if (_OnFinish != null)
				_OnFinish();

			return;
		}

		// The count is shared by the recursive closure. Each PullCard state entry puts the next
		// card into slots 0 and 1, so 3 cards take three entries and the callback runs after the
		// third.
		int count = 0;
		Action pullOne = null;

		pullOne = ()=>
		{
			AddStateEnterCallback(StateNames.PullCard, ()=>
			{
				m_Cards[1] = _Cards[count];
				m_Cards[0] = _Cards[count];

				++count;

				if (count >= _Cards.Count)
				{
					if (_OnFinish != null)
						_OnFinish();
				}
				else
				{
					// The next trigger and callback are set from inside the state-entry callback,
					// chaining one pull per entry.
					Trigger(TriggerNames.PullCard);
					pullOne();
				}
			});
		};

		// The first callback is registered before the first trigger, so the initial state entry is
		// caught.
		pullOne();

		Trigger(TriggerNames.PullCard);
	}

    private void UpDownLayerWeight(int _LayerIndex, float _UpWeight, float _DownWeight, float _Duration)
    {
        if (_LayerIndex < 0)
            return;

        // A zero or negative duration skips the pulse and leaves the layer at the down weight.
        if (_Duration <= 0f)
        {
            m_DealerAnimator.SetLayerWeight(_LayerIndex, _DownWeight);
            return;
        }

        StartCoroutine(Coroutines.Update((_Phase)=>
        {
            // For a phase from 0 to 1, mirroring at 0.5 makes a rise and fall: 0.25 gives the
            // midpoint, 0.5 the full up weight, and the end returns to the down weight.
            if (_Phase >= 0.5f)
                _Phase = 1f - _Phase;

            float v = Mathf.Lerp(_DownWeight, _UpWeight, _Phase * 2f);

            m_DealerAnimator.SetLayerWeight(_LayerIndex, v);
        }, _Duration, 0f));
    }

	/// <summary>
	/// The default duration of -1 sets the weight at once; otherwise it blends from the layer's
	/// current weight to the target.
	/// </summary>
	private void SetLayerWeight(int _LayerIndex, float _Weight, float _Duration = -1f)
	{
		if (_LayerIndex < 0)
			return;

		if (_Duration <= 0f)
		{
			m_DealerAnimator.SetLayerWeight(_LayerIndex, _Weight);
			return;
		}

		float startWeight = m_DealerAnimator.GetLayerWeight(_LayerIndex);

		StartCoroutine(Coroutines.Update((_Phase)=>
		{
			m_DealerAnimator.SetLayerWeight(_LayerIndex, Mathf.Lerp(startWeight, _Weight, _Phase));

		}, _Duration, 0f));
	}

	protected override void OnTakeCard(int _Index)
	{
		// Take and place requests from the base dealer are run through InvokeDeffered instead of
		// inside this handler.
		InvokeDeffered(new List<Action> { ()=> TakeCard(_Index) });
	}

	protected override void OnPlaceCard(int _Index)
	{
		InvokeDeffered(new List<Action> { ()=> PlaceCard(_Index) });
	}

	protected override void OnTapShuffleMachine()
	{
		base.OnTapShuffleMachine();

		// Each base handler runs first, then the matching public event if anything is subscribed.
		if (OnShuffleMachineTapped != null)
			OnShuffleMachineTapped();
	}

	protected override void OnTakeDiscardCards()
	{
		base.OnTakeDiscardCards();

		if (OnDiscardCardsTaken != null)
			OnDiscardCardsTaken();
	}

	protected override void OnPlaceDiscardCards()
	{
		base.OnPlaceDiscardCards();

		if (OnDiscardCardsPlaced != null)
			OnDiscardCardsPlaced();
	}

	private void OnPlayOnRightHandSound(string _Track)
	{
		if (OnRightHandChipSound != null)
			OnRightHandChipSound(_Track, RightHandChipsPoint, ChipsCount);
	}

	private void OnPlayOnLeftHandSound(string _Track)
	{
		if (OnLeftHandChipSound != null)
			OnLeftHandChipSound(_Track, LeftHandChipsPoint, ChipsCount);
	}

	private void OnPlayCollectOneCardSound(int _CardIndex)
	{
		// The collect-card sound is reported at the right hand's chip point.
		if (OnCollectOneCardSound != null)
			OnCollectOneCardSound(_CardIndex, RightHandChipsPoint);
	}
}
