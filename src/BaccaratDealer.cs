/*
 * Drives a baccarat dealer's Animator by queuing callbacks and firing triggers. Each public action
 * either finishes at once when `_Instant` is set, or adds closures to per-event lists and then
 * fires an Animator trigger. Start wires the animation events to handlers that pass those lists to
 * InvokeDeffered. Later steps are usually queued from inside earlier closures, so they only run
 * after the earlier event fires. Cards in the m_Cards slots and m_YellowCard are paired with the
 * animated meshes in IKUpdate, and ClearCards or Reset empty the slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BaccaratDealer : Dealer
{
	/// <summary>
	/// Animator layer names. The weight setters below use the same strings as literals rather than
	/// these constants.
	/// </summary>
	public const string DEALER_PAYCHIPS_SHORT_POSE_LAYER = "Dealer_TakeChips_Short";
	public const string DEALER_MOVECHIPS_SHORT_RHAND_LAYER = "Dealer_Pay_ShortPose_R";
	public const string DEALER_MOVECHIPS_SHORT_LHAND_LAYER = "Dealer_Pay_ShortPose_L";
	public const string DEALER_CHIPSHOLD_POSE_LAYER = "HoldChipsPose";
	[SerializeField]
	private SkinnedMeshRenderer m_YellowCardMesh;

	[SerializeField]
	private AnimShoose m_AnimShoose;

	[SerializeField]
	private AnimCardsDeskDescription m_AnimDiscardCardsDesk;

	[SerializeField]
	private AnimShuffle m_AnimShuffle;

	/// <summary>
	/// Replaced wholesale by the first Init overload.
	/// </summary>
	[SerializeField]
	private List<Transform> m_CardsBones = new List<Transform>();

	/// <summary>
	/// Set by Init(Baccarat). The sound handlers and the shuffle choreography read SoundStore,
	/// TableSetup and DealerAnimator through it, so that Init must run before those events fire.
	/// </summary>
	private Baccarat m_Bcc;

	/// <summary>
	/// Card shown on m_YellowCardMesh in IKUpdate. When it is null, nothing is shown on that mesh.
	/// </summary>
	protected Card m_YellowCard;

	/// <summary>
	/// The card 3–6 lists are filled by the deal methods and drained when the matching animation
	/// event arrives. The Take lists run when the dealer grabs the card, and the Staged lists run
	/// when the card is put down.
	/// </summary>
	protected List<Action> m_Card3TakeCallbacks = new List<Action>();

	protected List<Action> m_Card3StagedCallbacks = new List<Action>();

	protected List<Action> m_Card4TakeCallbacks = new List<Action>();

	protected List<Action> m_Card4StagedCallbacks = new List<Action>();

	protected List<Action> m_Card5TakeCallbacks = new List<Action>();

	protected List<Action> m_Card5StagedCallbacks = new List<Action>();

	protected List<Action> m_Card6TakeCallbacks = new List<Action>();

	protected List<Action> m_Card6StagedCallbacks = new List<Action>();

	/// <summary>
	/// Run on each OnMoveCardFinished event. CollectCards queues further entries from inside
	/// earlier ones, so it expects this event to fire several times.
	/// </summary>
	protected List<Action> m_CardsMoveFinishdCallbacks = new List<Action>();

	/// <summary>
	/// The push-bob and hold-bob lists are used only by DealerShuffleCards. Their entries
	/// alternate, each one queuing the next.
	/// </summary>
	protected List<Action> m_DealerPushBob = new List<Action>();

	protected List<Action> m_DealerFinshHoldBob = new List<Action>();

	protected List<Action> m_ShuffleFinished = new List<Action>();

	public AnimShoose AnimShoose
	{
		get
		{
			return m_AnimShoose;
		}
	}

	public AnimShuffle AnimShuffle
	{
		get
		{
			return m_AnimShuffle;
		}
	}

	public AnimCardsDeskDescription AnimDiscardCardsDesk
	{
		get
		{
			return m_AnimDiscardCardsDesk;
		}
	}

	public List<Transform> CardsBones
	{
		get
		{
			return m_CardsBones;
		}
	}

	public void Init(List<Transform> _RHandChipsBones, List<Transform> _LHandChipsBones, List<Transform> _CardsBones, Transform _LHandAnimRoot, Transform _RHandAnimRoot, SkinnedMeshRenderer _YellowCard)
	{
		m_RHandChipsBones = _RHandChipsBones;
		m_LHandChipsBones = _LHandChipsBones;
		m_CardsBones = _CardsBones;
		m_LHandAnimRoot = _LHandAnimRoot;
		m_RHandAnimRoot = _RHandAnimRoot;
	}

	/// <summary>
	/// Keeps the game reference and initialises the shoe, discard-box and shuffle helpers.
	/// </summary>
	public void Init(Baccarat _Bcc)
	{
		m_Bcc = _Bcc;
		m_AnimShoose.Init();
		m_AnimDiscardCardsDesk.Init();
		m_AnimShuffle.Init();
	}

	/// <summary>
	/// Drops every queued step, including nested chains that are still waiting. Any action in
	/// progress will then never call its _OnFinish.
	/// </summary>
	protected override void ClearCallbacks()
	{
		base.ClearCallbacks();
		m_Card3TakeCallbacks.Clear();
		m_Card4TakeCallbacks.Clear();
		m_Card5TakeCallbacks.Clear();
		m_Card6TakeCallbacks.Clear();
		m_Card3StagedCallbacks.Clear();
		m_Card4StagedCallbacks.Clear();
		m_Card5StagedCallbacks.Clear();
		m_Card6StagedCallbacks.Clear();
		m_DealerFinshHoldBob.Clear();
		m_DealerPushBob.Clear();
		m_ShuffleFinished.Clear();
		m_CardsMoveFinishdCallbacks.Clear();
	}

	public override void Reset()
	{
		base.Reset();
		m_YellowCard = null;
		ClearCallbacks();
	}

	/// <summary>
	/// The weight falls linearly from 1 with one chip to 0 at the stack limit. With a limit of 5: 1
	/// chip gives 1, 3 chips give 0.5, 5 chips give 0. Counts above the limit give negative values,
	/// for example 7 gives -0.5. A limit of 1 or less uses a divisor of 1.
	/// </summary>
	public static float CalcHandLayerWeight(float _ChipsCount, int _StackLimit)
	{
		return 1f - Mathf.Max(0f, _ChipsCount - 1f) / Mathf.Max(1f, _StackLimit - 1);
	}

	/// <summary>
	/// Places 0–2 and any negative index map to hand 0. Every other place maps to hand 1.
	/// </summary>
	public int GetHandIndexByPlayerPlace(int _PlayerIndex)
	{
		if (_PlayerIndex <= 2)
		{
			return 0;
		}
		return 1;
	}

	public void SetSpeed(float _Speed)
	{
		m_DealerAnimator.speed = _Speed;
	}

	public GameObject GetAnimatedCardByIndex(int _Index)
	{
		// An index outside m_CardMeshes falls back to the first mesh instead of failing.
		if (_Index > -1 && _Index < m_CardMeshes.Length)
		{
			return m_CardMeshes[_Index].gameObject;
		}
		return m_CardMeshes[0].gameObject;
	}

	public void SetChipsHoldWeight(float _Weight)
	{
		// A missing layer gives a negative index, so the weight is left untouched and nothing
		// throws. The three setters below follow the same rule.
		int layerIndex = m_DealerAnimator.GetLayerIndex("HoldChipsPose");
		if (layerIndex >= 0)
		{
			m_DealerAnimator.SetLayerWeight(layerIndex, _Weight);
		}
	}

	public void SetLHandMoveChipsWeight(float _Weight)
	{
		int layerIndex = m_DealerAnimator.GetLayerIndex("Dealer_Pay_ShortPose_L");
		if (layerIndex >= 0)
		{
			m_DealerAnimator.SetLayerWeight(layerIndex, _Weight);
		}
	}

	public void SetRHandMoveChipsWeight(float _Weight)
	{
		int layerIndex = m_DealerAnimator.GetLayerIndex("Dealer_Pay_ShortPose_R");
		if (layerIndex >= 0)
		{
			m_DealerAnimator.SetLayerWeight(layerIndex, _Weight);
		}
	}

	public void SetPayChipsShortWeight(float _Weight)
	{
		int layerIndex = m_DealerAnimator.GetLayerIndex("Dealer_TakeChips_Short");
		if (layerIndex >= 0)
		{
			m_DealerAnimator.SetLayerWeight(layerIndex, _Weight);
		}
	}

	protected override void Start()
	{
		base.Start();
		// The card-step events are assigned with "=", so they replace any earlier handler. The
		// sound events are added with "+=" and removed with "-=" in OnDestroy.
		DealerAnimationEventsBaccarat events = GetEvents<DealerAnimationEventsBaccarat>();
		events.OnTakeCard3 = OnTakeCard3;
		events.OnTakeCard4 = OnTakeCard4;
		events.OnTakeCard5 = OnTakeCard5;
		events.OnTakeCard6 = OnTakeCard6;
		events.OnCard3Staged = OnCard3Staged;
		events.OnCard4Staged = OnCard4Staged;
		events.OnCard5Staged = OnCard5Staged;
		events.OnCard6Staged = OnCard6Staged;
		events.OnDealerFinishHoldBob = OnDealerFinishHoldBob;
		events.OnDealerPushBob = OnDealerPushBob;
		events.OnShuffleFinished = OnShuffleFinished;
		events.OnMoveCardFinished = OnCardsMoveFinished;
		events.OnPlayOnRightHandSound += OnPlayOnRightHandSound;
		events.OnPlayOnLeftHandSound += OnPlayOnLeftHandSound;
		events.OnCollectOneCardSound += OnPlayCollectOneCardSound;
		events.OnPlayOnDealerSound += OnPlayOnDealerSound;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Unhooks the handlers wired in Start and tears down the three animation helpers.
		DealerAnimationEventsBaccarat events = GetEvents<DealerAnimationEventsBaccarat>();
		events.OnTakeCard3 = null;
		events.OnTakeCard4 = null;
		events.OnTakeCard5 = null;
		events.OnTakeCard6 = null;
		events.OnCard3Staged = null;
		events.OnCard4Staged = null;
		events.OnCard5Staged = null;
		events.OnCard6Staged = null;
		events.OnMoveCardFinished = null;
		events.OnDealerFinishHoldBob = null;
		events.OnDealerPushBob = null;
		events.OnPlayOnRightHandSound -= OnPlayOnRightHandSound;
		events.OnPlayOnLeftHandSound -= OnPlayOnLeftHandSound;
		events.OnCollectOneCardSound -= OnPlayCollectOneCardSound;
		events.OnPlayOnDealerSound -= OnPlayOnDealerSound;
		m_AnimShoose.Destroy();
		m_AnimShuffle.Destroy();
		m_AnimDiscardCardsDesk.Destroy();
	}

	private void OnCardsMoveFinished()
	{
		InvokeDeffered(m_CardsMoveFinishdCallbacks);
	}

	private void OnTakeCard3()
	{
		InvokeDeffered(m_Card3TakeCallbacks);
	}

	private void OnTakeCard4()
	{
		InvokeDeffered(m_Card4TakeCallbacks);
	}

	private void OnTakeCard5()
	{
		InvokeDeffered(m_Card5TakeCallbacks);
	}

	private void OnTakeCard6()
	{
		InvokeDeffered(m_Card6TakeCallbacks);
	}

	private void OnCard3Staged()
	{
		InvokeDeffered(m_Card3StagedCallbacks);
	}

	private void OnCard4Staged()
	{
		InvokeDeffered(m_Card4StagedCallbacks);
	}

	private void OnCard5Staged()
	{
		InvokeDeffered(m_Card5StagedCallbacks);
	}

	private void OnCard6Staged()
	{
		InvokeDeffered(m_Card6StagedCallbacks);
	}

	private void OnDealerFinishHoldBob()
	{
		InvokeDeffered(m_DealerFinshHoldBob);
	}

	private void OnDealerPushBob()
	{
		InvokeDeffered(m_DealerPushBob);
	}

	private void OnShuffleFinished()
	{
		InvokeDeffered(m_ShuffleFinished);
	}

	/// <summary>
	/// The track string and the current in-hand chip count go through Utility.StringFormat. The
	/// result is played as a 3D sound at the left-hand chips point.
	/// </summary>
	private void OnPlayOnLeftHandSound(string _Track)
	{
		string audioTrack = Utility.StringFormat(_Track, ChipsCount.ChipsInHandCount);
		m_Bcc.SoundStore.PlaySfx3D(LeftHandChipsPoint.gameObject, audioTrack);
	}

	private void OnPlayOnRightHandSound(string _Track)
	{
		string audioTrack = Utility.StringFormat(_Track, ChipsCount.ChipsInHandCount);
		m_Bcc.SoundStore.PlaySfx3D(RightHandChipsPoint.gameObject, audioTrack);
	}

	private void OnPlayOnDealerSound(string _Track)
	{
		m_Bcc.SoundStore.PlaySfx3D(m_Bcc.TableSetup.DealersSoundPoint.gameObject, _Track);
	}

	private void OnPlayCollectOneCardSound(int _AnimatedCardIndex)
	{
		// Animated cards 4 and up play the sound only when the player place holds at least three
		// cards. Lower indices always play it.
		if (_AnimatedCardIndex >= 4)
		{
			List<Card> cardsForPlace = m_Bcc.DealerAnimator.GetCardsForPlace(BaccaratCardPlaceInfo.CardOwner.PLAYER);
			if (cardsForPlace.Count < 3)
			{
				return;
			}
		}
		m_Bcc.SoundStore.CollectOneCardSound(GetAnimatedCardByIndex(_AnimatedCardIndex));
	}

	public void WaitForDecision(Action _OnFinish = null)
	{
		// If the dealer is already idle, the callback runs immediately and no trigger is fired.
		if (InState("StartPoseIdle"))
		{
			if (_OnFinish != null)
			{
				_OnFinish();
			}
			return;
		}
		// Stale triggers are cleared first, so only WaitForDecision drives the transition.
		// _OnFinish runs when the StartPoseIdle state is entered.
		ResetTriggers();
		AddStateEnterCallback("StartPoseIdle", delegate
		{
		{
			if (_OnFinish != null)
			{
				_OnFinish();
			}
			return;
			}}
		);
		Trigger("WaitForDecision");
	}

	public void TakeChipsFromTray(int _ChipsInHand, int _HandIndex, int _TrayIndex, Action _OnTakeChips = null, Action _OnStagedChips = null, bool _Instant = false, Action _OnStart = null, Action _OnFinish = null)
	{
		if (_OnStart != null)
		{
			_OnStart();
		}
		// Both chip-count arguments get the same value here. DealerStoreChips passes the in-hand
		// count and the take count separately.
		ChipsCount.Update(_ChipsInHand, _ChipsInHand);
		if (_Instant)
		{
			if (_OnTakeChips != null)
			{
				_OnTakeChips();
			}
			if (_OnStagedChips != null)
			{
				_OnStagedChips();
			}
			if (_OnFinish != null)
			{
				_OnFinish();
			}
			return;
		}
		// The staged callback is queued only when the take event fires, so _OnTakeChips always
		// precedes _OnStagedChips and then _OnFinish.
		m_Chips1TakeCallbacks.Add(delegate
		{
		{
			if (_OnTakeChips != null)
			{
				_OnTakeChips();
			}
			m_Chips1StagedCallbacks.Add(delegate
			{
			{
				if (_OnStagedChips != null)
				{
					_OnStagedChips();
				}
				if (_OnFinish != null)
				{
					_OnFinish();
				}
				return;
				}}
			);
			return;
			}}
		);
		// Reserves the tray IK modifier and picks the hand before triggering. The animation reads
		// both values when it runs.
		m_Setup.ReserveModifier(new DealerTrayModifierDescriptor(_TrayIndex));
		SetInteger("HandIndex", _HandIndex);
		Trigger("TakeChipsFromTray");
	}

	public void DealerPayChips(int _ChipsInHand, BccCellType _Cell, int _PlaceIndex, Action _OnTakeChips = null, Action _OnStageChips = null, bool _Instant = false, Action _OnStart = null, Action _OnFinish = null, Action _OnStateEnter = null)
	{
		ChipsCount.Update(_ChipsInHand);
		if (_OnStart != null)
		{
			_OnStart();
		}
		// The instant path skips _OnTakeChips and _OnStageChips and calls only _OnFinish.
		if (_Instant)
		{
			if (_OnFinish != null)
			{
				_OnFinish();
			}
			return;
		}
		m_Chips1TakeCallbacks.Add(delegate
		{
		{
			if (_OnTakeChips != null)
			{
				_OnTakeChips();
			}
			m_Chips1StagedCallbacks.Add(delegate
			{
			{
				if (_OnStageChips != null)
				{
					_OnStageChips();
				}
				if (_OnFinish != null)
				{
					_OnFinish();
				}
				return;
				}}
			);
			return;
			}}
		);
		// The same name serves as the state-enter key and the trigger. For example, cell PLAYER
		// gives "PayChips_PLAYER".
		string stateMask = $"PayChips_{_Cell}";
		AddStateEnterCallback(stateMask, delegate
		{
		{
			if (_OnStateEnter != null)
			{
				_OnStateEnter();
			}
			return;
			}}
		);
		SetInteger("PlaceIndex", _PlaceIndex);
		Trigger(stateMask);
	}

	public void DealerDropChips(int _ChipsInHand, int _TrayIndex, Action _OnStagedChips = null, bool _Instant = false, Action _OnStart = null, Action _OnFinish = null)
	{
		ChipsCount.Update(_ChipsInHand);
		if (_OnStart != null)
		{
			_OnStart();
		}
		if (_Instant)
		{
			if (_OnStagedChips != null)
			{
				_OnStagedChips();
			}
			if (_OnFinish != null)
			{
				_OnFinish();
			}
			return;
		}
		// Dropping uses only the staged event. No take callback is queued.
		m_Chips1StagedCallbacks.Add(delegate
		{
		{
			if (_OnStagedChips != null)
			{
				_OnStagedChips();
			}
			if (_OnFinish != null)
			{
				_OnFinish();
			}
			return;
			}}
		);
		m_Setup.ReserveModifier(new DealerTrayModifierDescriptor(_TrayIndex));
		Trigger("DropChips");
	}

	public void DealerStoreChips(int _TakeChipsCount, int _InHandChipsCount, BccCellType _Cell, int _PlaceIndex, Action _OnTakeChips = null, bool _Instant = false, Action _OnStart = null, Action _OnFinish = null)
	{
		ChipsCount.Update(_InHandChipsCount, _TakeChipsCount);
		if (_OnStart != null)
		{
			_OnStart();
		}
		if (_Instant)
		{
			if (_OnTakeChips != null)
			{
				_OnTakeChips();
			}
			if (_OnFinish != null)
			{
				_OnFinish();
			}
			return;
		}
		// Storing ends at the take event. _OnFinish runs right after _OnTakeChips, with no staged
		// step.
		m_Chips1TakeCallbacks.Add(delegate
		{
		{
			if (_OnTakeChips != null)
			{
				_OnTakeChips();
			}
			if (_OnFinish != null)
			{
				_OnFinish();
			}
			return;
			}}
		);
		// The IK modifier names the betting cell and place, formatted by PlaceDescription.
		m_Setup.ReserveModifier(new PlaceDescription(_Cell, _PlaceIndex));
		SetInteger("PlaceIndex", _PlaceIndex);
		Trigger("StoreChips");
	}

	public void CollectCards(List<Card> _PCards, List<Card> _BCards, bool _Instant = false, Action _OnStart = null, Action _OnFinish = null, Action _OnPlayerCardsTaked = null, Action _OnBankerCardsTaked = null, Action _OnCardsStaged = null, Action _FinishMovingCardsOnTable = null, Action _AllCardsStaged = null)
	{
		if (_OnStart != null)
		{
			_OnStart();
		}
		List<Card> currCards = new List<Card>(_PCards);
		currCards.AddRange(_BCards);
		// An empty combined list, or the instant flag, skips the animation and only _OnFinish is
		// called.
		if (_Instant || currCards == null || currCards.Count == 0)
		{
			if (_OnFinish != null)
			{
				_OnFinish();
			}
			return;
		}
		int plCount = _PCards.Count;
		int bCount = _BCards.Count;
		// The chain runs as follows. Card-1 take reports the player cards. The first move-finished
		// event reports the table move and queues the all-staged step. Card-2 take reports the
		// banker cards. Card-1 staged reports staging and parks _PCards[1] in slot 5. A later
		// move-finished event clears all six slots and calls _OnFinish.
		m_Card1TakeCallbacks.Add(delegate
		{
			if (_OnPlayerCardsTaked != null)
			{
				_OnPlayerCardsTaked();
			}
			m_CardsMoveFinishdCallbacks.Add(delegate
			{
				if (_FinishMovingCardsOnTable != null)
				{
					_FinishMovingCardsOnTable();
				}
				m_CardsMoveFinishdCallbacks.Add(delegate
				{
					if (_AllCardsStaged != null)
					{
						_AllCardsStaged();
					}
				});
			});
			m_Card2TakeCallbacks.Add(delegate
			{
				if (_OnBankerCardsTaked != null)
				{
					_OnBankerCardsTaked();
				}
				m_Card1StagedCallbacks.Add(delegate
				{
					if (_OnCardsStaged != null)
					{
						_OnCardsStaged();
					}
					// Empties every slot before slot 5 is reused, so _PCards needs at least two
					// entries here.
					ClearCards();
					SetAnimCard(5, _PCards[1]);
					m_CardsMoveFinishdCallbacks.Add(delegate
					{
						for (int i = 0; i < 6; i++)
						{
							SetAnimCard(i, null);
						}
						if (_OnFinish != null)
						{
							_OnFinish();
						}
					});
				});
			});
		});
		Trigger("StoreCards");
	}

	public void DealB(Card _NewCard, bool _Instant = false, Action _OnStart = null, Action _OnFinish = null, Action<Card> _OnFinishDealCard = null)
	{
		if (_OnStart != null)
		{
			_OnStart();
		}
		if (_Instant)
		{
			_NewCard.Place();
			if (_OnFinishDealCard != null)
			{
				_OnFinishDealCard(_NewCard);
			}
			if (_OnFinish != null)
			{
				_OnFinish();
			}
			return;
		}
		// The banker card travels in animated slot 5 on the card-6 events. DealP uses slot 4 on
		// the card-5 events in the same way.
		m_Card6TakeCallbacks.Add(delegate
		{
			SetAnimCard(5, _NewCard);
			m_Card6StagedCallbacks.Add(delegate
			{
				// The slot is emptied before Place so the real card takes over from the animated
				// mesh.
				SetAnimCard(5, null);
				_NewCard.Place();
				if (_OnFinishDealCard != null)
				{
					_OnFinishDealCard(_NewCard);
				}
				if (_OnFinish != null)
				{
					_OnFinish();
				}
			});
		});
		Trigger("DealB");
	}

	public void DealP(Card _NewCard, bool _Instant = false, Action _OnStart = null, Action _OnFinish = null, Action<Card> _OnFinishDealCard = null)
	{
		if (_OnStart != null)
		{
			_OnStart();
		}
		if (_Instant)
		{
			_NewCard.Place();
			if (_OnFinishDealCard != null)
			{
				_OnFinishDealCard(_NewCard);
			}
			if (_OnFinish != null)
			{
				_OnFinish();
			}
			return;
		}
		m_Card5TakeCallbacks.Add(delegate
		{
			SetAnimCard(4, _NewCard);
			m_Card5StagedCallbacks.Add(delegate
			{
				SetAnimCard(4, null);
				_NewCard.Place();
				if (_OnFinishDealCard != null)
				{
					_OnFinishDealCard(_NewCard);
				}
				if (_OnFinish != null)
				{
					_OnFinish();
				}
			});
		});
		Trigger("DealP");
	}

	public void DealYellowCard(Card _YellowCard, bool _Instant = false, Action _OnStart = null, Action _OnTakeCard = null, Action _OnFinish = null)
	{
		if (_OnStart != null)
		{
			_OnStart();
		}
		if (_Instant)
		{
			_YellowCard.Place();
			if (_OnFinish != null)
			{
				_OnFinish();
			}
			return;
		}
		// The card is hidden and made non-static while its animated mesh stands in. Take shows it
		// on the yellow mesh, and staged places the real card.
		if (_YellowCard != null)
		{
			_YellowCard.gameObject.SetActive(false);
			_YellowCard.Static = false;
		}
		m_YellowCardTakeCallaback.Add(delegate
		{
			ClearCards();
			m_YellowCard = _YellowCard;
			if (_OnTakeCard != null)
			{
				_OnTakeCard();
			}
		});
		m_YellowCardStagedCallback.Add(delegate
		{
			ClearCards();
			_YellowCard.Place();
			if (_OnFinish != null)
			{
				_OnFinish();
			}
		});
		Trigger("DealYellowCard");
	}

	public void DealerShuffleCards(CardInfo[] _Cards, Card _YellowCard, CardInfo _DiscardCardBoxFaceCard, CardInfo _ShuffleFaceCard, Action _OnStart = null, Action _OnDiscardCardsTaked = null, Action _OnShooseCardsTaked = null, Action _OnShooseCardsStaged = null, Action _OnFinish = null, bool _Instant = false)
	{
		if (_OnStart != null)
		{
			_OnStart();
		}
		// The instant path skips the whole choreography and calls only _OnFinish.
		if (_Instant)
		{
			if (_OnFinish != null)
			{
				_OnFinish();
			}
			return;
		}
		ClearCards();
		// Captured by the closures. It becomes true once the insert-yellow-card event fires, and
		// it changes the value later passed to the shoe helper.
		bool yellowCardSetted = false;
		m_AnimShuffle.SetActive(false);
		m_AnimShuffle.ResetYellowCardPosition();
		// When the shuffled deck is hidden, the shoe helper is shown with 12 if the yellow card
		// was inserted, or -1 otherwise.
		m_ShuffleCardsDeckDisableCallbacks.Add(delegate
		{
			m_AnimShuffle.SetActiveDeckCards(false);
			m_AnimShoose.SetActive(true, yellowCardSetted ? 12 : (-1));
		});
		m_ShuffleCardsDeckEnableCallbacks.Add(delegate
		{
		{
			m_AnimShuffle.SetActiveDeckCards(true);
			m_AnimDiscardCardsDesk.SetActive(false);
			m_AnimShoose.SetActive(false);
			return;
			}}
		);
		m_YellowCardTakeCallaback.Add(delegate
		{
		{
			m_YellowCard = _YellowCard;
			return;
			}}
		);
		m_YellowCardStagedCallback.Add(delegate
		{
		{
			m_YellowCard = null;
			return;
			}}
		);
		// Taking the discards shows the animated discard box with its face card and empties the
		// table's discard box.
		m_DiscardCardsTakedCallbacks.Add(delegate
		{
		{
			m_AnimDiscardCardsDesk.SetActive(true);
			m_AnimDiscardCardsDesk.FaceCard = _DiscardCardBoxFaceCard;
			m_Bcc.TableSetup.DiscardCardsBox.Clear(0f);
			if (_OnDiscardCardsTaked != null)
			{
				_OnDiscardCardsTaked();
			}
			return;
			}}
		);
		m_ShooseCardsTakedCallbacks.Add(delegate
		{
		{
			m_AnimShoose.SetActive(true);
			m_AnimShoose.FaceCard = _ShuffleFaceCard;
			return;
			}}
		);
		m_BeginShuffleManyCards.Add(delegate
		{
		{
			m_AnimShuffle.SetActive(true);
			m_AnimShuffle.SetCards(_Cards);
			return;
			}}
		);
		m_ShooseCardsStagedCallbacks.Add(delegate
		{
		{
			ClearCards();
			if (_OnShooseCardsStaged != null)
			{
				_OnShooseCardsStaged();
			}
			m_AnimShuffle.SetActive(false);
			m_AnimShoose.SetActive(false);
			m_AnimDiscardCardsDesk.SetActive(false);
			return;
			}}
		);
		m_ShuffleFinished.Add(delegate
		{
		{
			if (_OnFinish != null)
			{
				_OnFinish();
			}
			return;
			}}
		);
		// The bob is held twice. The first push binds the game shoe's bob to the animated bob
		// point. The first hold-finish unbinds it and starts moving it to 0. The second push binds
		// it again, and the second hold-finish only unbinds it.
		m_DealerPushBob.Add(delegate
		{
			if (_OnShooseCardsTaked != null)
			{
				_OnShooseCardsTaked();
			}
			// The real shoe is emptied while the animated shoe stands in for it.
			m_Bcc.TableSetup.BaccaratGameShoose.SetShooseCardsCount(0, 0);
			m_AnimShoose.SetActive(true);
			m_AnimShoose.FaceCard = _ShuffleFaceCard;
			m_Bcc.TableSetup.BaccaratGameShoose.BindWithGameObject(m_AnimShoose.AnimBobPoint);
			m_DealerFinshHoldBob.Add(delegate
			{
				m_Bcc.TableSetup.BaccaratGameShoose.UnBindWithObject();
				m_Bcc.TableSetup.BaccaratGameShoose.StartMoveBobTo(0);
				m_DealerPushBob.Add(delegate
				{
					m_Bcc.TableSetup.BaccaratGameShoose.BindWithGameObject(m_AnimShoose.AnimBobPoint);
					m_DealerFinshHoldBob.Add(delegate
					{
						m_Bcc.TableSetup.BaccaratGameShoose.UnBindWithObject();
					});
				});
			});
		});
		m_InsertYellowCardCallbacks.Add(delegate
		{
			yellowCardSetted = true;
			m_AnimShuffle.SetYellowCardPosition();
			m_YellowCard = null;
		});
		Trigger("Shuffle");
	}

	public void Deal4CardsStartFinish(Card[] _Cards, int[] _CardNumbers, Card _YellowCard, int _YellowCardNumber, int _TriggerIndex = 1, bool _Instant = false, Action _OnStart = null, Action _OnFinish = null, Action<Card, int> _OnFinishDealCard = null, Action<Card, int> _OnStartDealCard = null)
	{
		// A null list is treated as "deal no table cards".
		if (_CardNumbers == null)
		{
			_CardNumbers = new int[0];
		}
		if (_OnStart != null)
		{
			_OnStart();
		}
		Card[] currCards = _Cards;
		if (_Instant)
		{
			for (int i = 0; i < _Cards.Length; i++)
			{
				currCards[i].Place();
			}
			if (_OnFinish != null)
			{
				_OnFinish();
			}
			return;
		}
		ClearCards();
		// Counts the cards that still need placing. Stage decrements it only for non-yellow cards,
		// and _OnFinish fires when it reaches 0.
		int placeCardsCount = _CardNumbers.Length;
		List<int> taked = new List<int>();
		// Only cards listed in _CardNumbers are hidden for animation. The others are left as they
		// are.
		for (int i2 = 0; i2 < _Cards.Length; i2++)
		{
			Card card = currCards[i2];
			if (_CardNumbers.Contains(i2))
			{
				card.Static = false;
				card.gameObject.SetActive(false);
			}
		}
		// The yellow card joins the deal only when its number is non-zero and higher than the last
		// listed card number. Otherwise -1 disables it. When it joins, the count is one larger and
		// never reaches 0, so _OnFinish comes from take instead. For example, with numbers {0,1}
		// and yellow 2, the count becomes 3 and stays at 1 after both cards are staged.
		if (_YellowCardNumber != 0 && _YellowCardNumber > _CardNumbers[_CardNumbers.Length - 1])
		{
			placeCardsCount++;
		}
		else
		{
			_YellowCardNumber = -1;
		}
		Action<int> stage = delegate(int cardIndex)
		{
			taked.Remove(cardIndex);
			// Indices past the card array are ignored unless they are the yellow card.
			if (cardIndex >= _Cards.Length && cardIndex != _YellowCardNumber)
			{
				return;
			}
			Card stagedCard = (cardIndex == _YellowCardNumber) ? _YellowCard : currCards[cardIndex];
			stagedCard.Place();
			if (stagedCard != _YellowCard)
			{
				placeCardsCount--;
			}
			if (_OnFinishDealCard != null)
			{
				_OnFinishDealCard(stagedCard, cardIndex);
			}
			if (placeCardsCount == 0)
			{
				SetAnimCard(cardIndex, null);
				if (_OnFinish != null)
				{
					_OnFinish();
				}
			}
		};
		// Puts the taken card in its animated slot. Card indices 0, 1, 2 and 3 land in slots 0, 2,
		// 1 and 3. The yellow card clears all slots and shows only itself.
		Action<int> take = delegate(int cardIndex)
		{
			if (_YellowCardNumber != cardIndex)
			{
				taked.Add(cardIndex);
			}
			Card card = null;
			if (cardIndex == 0)
			{
				m_Cards[0] = (card = currCards[cardIndex]);
			}
			else if (cardIndex == 1)
			{
				m_Cards[2] = (card = currCards[cardIndex]);
			}
			else if (cardIndex == 2)
			{
				m_Cards[1] = (card = currCards[cardIndex]);
			}
			else if (cardIndex == 3)
			{
				m_Cards[3] = (card = currCards[cardIndex]);
			}
			if (_YellowCardNumber == cardIndex)
			{
				ClearCards();
				m_YellowCard = (card = _YellowCard);
			}
			if (card != null && _OnStartDealCard != null)
			{
				_OnStartDealCard(card, cardIndex);
			}
			// Finishing on take applies only to a yellow card at a non-zero index.
			if (_YellowCardNumber == cardIndex && cardIndex != 0 && _OnFinish != null)
			{
				_OnFinish();
			}
		};
		// Animation card events 1–4 carry card indices 0, 2, 1 and 3. Each staged step empties the
		// slot matching its event number minus one, then places the card.
		if (_CardNumbers.Contains(0))
		{
			m_Card1TakeCallbacks.Add(delegate
			{
				take(0);
				m_Card1StagedCallbacks.Add(delegate
				{
					SetAnimCard(0, null);
					stage(0);
				}
				);
			}
			);
		}
		if (_CardNumbers.Contains(2) || _YellowCardNumber == 2)
		{
			m_Card2TakeCallbacks.Add(delegate
			{
				take(2);
				m_Card2StagedCallbacks.Add(delegate
				{
					SetAnimCard(1, null);
					stage(2);
				}
				);
			}
			);
		}
		if (_CardNumbers.Contains(1) || _YellowCardNumber == 1)
		{
			m_Card3TakeCallbacks.Add(delegate
			{
				take(1);
				m_Card3StagedCallbacks.Add(delegate
				{
					SetAnimCard(2, null);
					stage(1);
				}
				);
			}
			);
		}
		if (_CardNumbers.Contains(3) || _YellowCardNumber == 3)
		{
			m_Card4TakeCallbacks.Add(delegate
			{
				take(3);
				m_Card4StagedCallbacks.Add(delegate
				{
					SetAnimCard(3, null);
					stage(3);
				}
				);
			}
			);
		}
		// The trigger name is suffixed with _TriggerIndex, so the default is "Deal4Cards1".
		Trigger("Deal4Cards" + _TriggerIndex);
	}

	/// <summary>
	/// A non-null card is hidden and made non-static so its animated mesh is shown instead. Passing
	/// null only empties the slot.
	/// </summary>
	private void SetAnimCard(int _Index, Card _Card)
	{
		m_Cards[_Index] = _Card;
		if (_Card != null)
		{
			_Card.Static = false;
			_Card.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Empties all six animated slots and the yellow card.
	/// </summary>
	private void ClearCards()
	{
		for (int i = 0; i < 6; i++)
		{
			SetAnimCard(i, null);
		}
		m_YellowCard = null;
	}

	protected override void IKUpdate()
	{
		base.IKUpdate();
		for (int i = 0; i < m_CardMeshes.Length; i++)
		{
			// Pairs each animated card mesh with the card in the same slot, so m_Cards must have
			// at least as many entries as m_CardMeshes.
			Substitute(m_Cards[i], m_CardMeshes[i]);
		}
		Substitute(m_YellowCard, m_YellowCardMesh);
	}

	/// <summary>
	/// Describes a betting cell and place for an IK modifier. The constructor sets only CellType
	/// and PlayerIndex.
	/// </summary>
	public class PlaceDescription : IKAnimatorSetup.IModifierDescriptor
	{
		public int Index { get; set; }

		public BccCellType CellType { get; set; }

		public int PlayerIndex { get; set; }

		public PlaceDescription(BccCellType _CellType, int _PlayerIndex)
		{
			CellType = _CellType;
			PlayerIndex = _PlayerIndex;
		}

		public PlaceDescription()
		{
		}

		/// <summary>
		/// Fills {0} with PlayerIndex and {1} with a short cell code. For example, PLAYERPAIR at
		/// place 2 gives 2 and "PP". Cell types not listed here give an empty code.
		/// </summary>
		public string GetDescStringForModifier(string _Mask)
		{
			string desc = string.Empty;
			switch (CellType)
			{
			case BccCellType.TIE:
				desc = "T";
				break;
			case BccCellType.PLAYER:
				desc = "P";
				break;
			case BccCellType.BANK:
				desc = "B";
				break;
			case BccCellType.PLAYERPAIR:
				desc = "PP";
				break;
			case BccCellType.BANKPAIR:
				desc = "BP";
				break;
			}
			return string.Format(_Mask, PlayerIndex, desc);
		}
	}

	public class DealerDiscardCardsDescription : IKAnimatorSetup.IModifierDescriptor
	{
		public DealerDiscardCardsDescription()
		{
		}

		/// <summary>
		/// Ignores the mask and always names the same modifier.
		/// </summary>
		public string GetDescStringForModifier(string _Mask)
		{
			return "IK_Dealer_StoreCards";
		}
	}
}
