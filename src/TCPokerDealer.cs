/*
 * Poker dealer that drives its Animator with triggers, parameters and layer weights and reacts
 * through queued callbacks. Each public chip or card method queues callbacks for a take or staged
 * animation stage, or for entry into a named state. It reserves an IK modifier that describes the
 * target cell or tray and then fires a trigger. Dealing runs as a chain: for each place in order
 * 0, 1, 2 and then the dealer, cards are pulled one by one and then the per-place deal state
 * plays. Sound events from the animation events component are raised again with the hand chip
 * point and the current chip count. Timed layer-weight changes run as coroutines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TCPokerDealer : Dealer {
  /// <summary>
  /// Place value that marks the dealer's own cards, both in card hands and in DealCards.
  /// </summary>
  private static readonly int DEALER_PLACE_INDEX = -1;
  private static readonly string PAYCHIPS_SHORT_LHAND_LAYER = "PayChips_ShortPose_L";
  private static readonly string PAYCHIPS_SHORT_RHAND_LAYER = "PayChips_ShortPose_R";
  private static readonly string STORECHIPS_HAND_LAYER = "StoreChips_Pose";

  /// <summary>
  /// Names that contain {0} take a 1-based place number, such as "DealCards_P1" for place 0.
  /// </summary>
  private static class StateNames {
    public static readonly string StartPoseIdle = "StartPoseIdle";
    public static readonly string PullCard = "PullOneCard";
    public static readonly string DealCards = "DealCards_P{0}";
    public static readonly string DealCardsDealer = "DealCards_D";
    public static readonly string OpenCards = "OpenCards";
    public static readonly string DropCards = "PVE_DropCards";
    public static readonly string DropChips = "DropChips";
    public static readonly string TakeChipsFromTray_L = "TakeChipsFromTray_L";
    public static readonly string TakeChipsFromTray_R = "TakeChipsFromTray_R";
    public static readonly string PayChips = "PayChips_P{0}";
  }

  private static class TriggerNames {
    public static readonly string WaitForDecision = "WaitForDecision";
    public static readonly string StartDeal = "StartDeal";
    public static readonly string PullCard = "PullCard";
    public static readonly string DealCards = "DealCards_P{0}";
    public static readonly string DealCardsDealer = "DealCards_D";
    public static readonly string OpenCards = "OpenCards";
    public static readonly string StoreChips = "StoreChips";
    public static readonly string DropChips = "DropChips";
    public static readonly string PayChips = "PayChips";
    public static readonly string TakeChipsFromTray = "TakeChipsFromTray";
  }

  public class WinStackModifierDescriptor : IKAnimatorSetup.IModifierDescriptor {
    private TCPokerCell m_Cell;
    private int m_StackIndex;
    private bool m_Workaround;

    public WinStackModifierDescriptor(TCPokerCell _Cell, int _StackIndex, bool _Workaround) {
      m_Cell = _Cell;
      m_StackIndex = _StackIndex;
      m_Workaround = _Workaround;
    }

    public string GetDescStringForModifier(string _Mask) {
      // The place is passed 1-based, the type as its integer value, and "b" is added only when the
      // workaround flag is set. Example: place 0, type 2, stack 1 with the flag set gives the
      // arguments 1, 2, 1 and "b".
      return Utility.StringFormat(_Mask, m_Cell.Place + 1, (int)m_Cell.Type, m_StackIndex, m_Workaround ? "b" : string.Empty);
    }
  }

  public class CellModifierDescriptor : IKAnimatorSetup.IModifierDescriptor {
    private TCPokerCell m_Cell;

    public CellModifierDescriptor(TCPokerCell _Cell) {
      m_Cell = _Cell;
    }

    public string GetDescStringForModifier(string _Mask) {
      // Unlike the win-stack descriptor, the place is passed unchanged here, 0-based.
      return Utility.StringFormat(_Mask, m_Cell.Place, (int)m_Cell.Type);
    }
  }

  public event Action<string, Transform, ChipsCountInfo> OnLeftHandChipSound;

  public event Action<string, Transform, ChipsCountInfo> OnRightHandChipSound;

  public event Action<int, Transform> OnCollectOneCardSound;

  public event Action OnShuffleMachineTapped;

  public event Action OnDiscardCardsTaken;

  public event Action OnDiscardCardsPlaced;

  protected override void Start() {
    base.Start();

    // Sound events from the animation are re-raised with this dealer's hand points; OnDestroy
    // removes the same handlers.
    DealerAnimationEventsTCPoker animationEvents = GetEvents<DealerAnimationEventsTCPoker>();
    animationEvents.OnPlayOnRightHandSound += OnPlayOnRightHandSound;
    animationEvents.OnPlayOnLeftHandSound += OnPlayOnLeftHandSound;
    animationEvents.OnCollectOneCardSound += OnPlayCollectOneCardSound;
  }

  protected override void OnDestroy() {
    base.OnDestroy();

    DealerAnimationEventsTCPoker animationEvents = GetEvents<DealerAnimationEventsTCPoker>();
    animationEvents.OnPlayOnRightHandSound -= OnPlayOnRightHandSound;
    animationEvents.OnPlayOnLeftHandSound -= OnPlayOnLeftHandSound;
    animationEvents.OnCollectOneCardSound -= OnPlayCollectOneCardSound;
  }

  /// <summary>
  /// Делает анимацию выдачи захваченной сдающим пачки победных фишек до грипа правой рукой. Возвращает пачку фишек игрокам.
  /// </summary>
  /// <param name="_WinStackDescriptor">Контрейнер информации для перемещения ставки победных фишек от ячейки ставок игрока в сторону грипа сдающего</param>
  /// <param name="_OnStageChips">Callback в тот момент когда сдающий выдал фишки игрокам (стадия грипа)</param>
  public void PayPlayerChips(WinStackModifierDescriptor _WinStackDescriptor, Action<bool> _OnStageChips) {
    // The modifier is reserved before the trigger so the pay animation uses this stack's target.
    m_Setup.ReserveModifier(_WinStackDescriptor);

    Trigger(TriggerNames.PayChips, false);

    m_Chips1StagedCallbacks.Add(
        (bool rightHand) => {
          // At the staged moment the dealer is sent back toward idle and the chip count is reset.
          // The short-pose layer for the hand in use then fades to 0 over 0.3 s before the caller
          // is told.
          Trigger(TriggerNames.WaitForDecision, false);
          ChipsCount.Reset();

          int layerIndex = m_DealerAnimator.GetLayerIndex(rightHand ? PAYCHIPS_SHORT_RHAND_LAYER : PAYCHIPS_SHORT_LHAND_LAYER);
          SetLayerWeight(layerIndex, 0.0f, 0.3f);

          if (_OnStageChips != null) {
            _OnStageChips(rightHand);
          }
        });
  }

  /// <summary>
  /// Делает анимацию захвата SideBet пачки фишек из лотка чипов и перемещения в грип для дальнейшего размещения на ставку игрока.
  /// </summary>
  /// <param name="_PlayCell">Определяет нужно ли фишки захватывать из лотка чипов (true) или просто показать резьбу фишек для мгновенного размещения (false)</param>
  /// <param name="_Place">Нумерация мест для игроков</param>
  /// <param name="_ChipType">Тип фишек в лотке</param>
  /// <param name="_ChipsCount">Количество фишек в пачке на размещение</param>
  /// <param name="_DealerTrays">Контейнер для хранения информации о лотках с фишками</param>
  /// <param name="_OnTakeChips">Вызывается в момент захвата фишек из лотка и перемещения в грип</param>
  /// <param name="_OnStageChips">Вызывается в момент завершения анимации захвата, после чего можно переходить к размещению</param>
  /// <param name="_TrayIndex">Индекс лотка в DealerTray, содержащего сейчас пачку фишек на размещение</param>
  public void TakeChipsFromTray(bool _PlayCell, int _Place, ChipType _ChipType, int _ChipsCount, DealerChipTrayCollection2 _DealerTrays, Action<bool> _OnTakeChips, Action<bool> _OnStageChips, out int _TrayIndex) {
    // Places greater than 1 pass true as the side flag when the tray for the chip type is looked
    // up.
    bool left = (_Place > 1);
    _TrayIndex = _DealerTrays.GetTrayIndex(_ChipType, left);

    SetBool(TriggerNames.PayChips + "_PLAY", _PlayCell);
    m_Setup.ReserveModifier(new DealerTrayModifierDescriptor(_TrayIndex));

    // The chip count is set before the animation starts, so the sound handlers report this stack's
    // size.
    ChipsCount.Update(_ChipsCount, 0);

    m_Chips1TakeCallbacks.Add(
        (bool rightHand) => {
          if (_OnTakeChips != null) {
            _OnTakeChips(rightHand);
          }
      });

    // Stack height as a fraction of 12 chips, clamped to [0.001, 1]. Example: 6 chips gives 0.5, 0
    // gives 0.001 and 12 or more gives 1.
    float weight = Mathf.Clamp(_ChipsCount / 12.0f, 0.001f, 1.0f);

    m_Chips1StagedCallbacks.Add(
        (bool rightHand) => {
          int layerIndex = m_DealerAnimator.GetLayerIndex(rightHand ? PAYCHIPS_SHORT_RHAND_LAYER : PAYCHIPS_SHORT_LHAND_LAYER);
          // Taller stacks reduce the short-pose layer: 6 chips sets it to 0.5, and 12 chips sets
          // it to 0.
          SetLayerWeight(layerIndex, 1.0f - weight);

          if (_OnStageChips != null) {
            _OnStageChips(rightHand);
          }
        });

    // Parameters are set before the trigger so the transition reads this place and height.
    SetInteger("Place", _Place);
    SetFloat(TriggerNames.PayChips + "_Height", weight);
    Trigger(TriggerNames.TakeChipsFromTray, false);
  }

  /// <summary>
  /// Анимация перемещения победной пачки фишек из ячейки ставок игрока в грип сдающего
  /// </summary>
  /// <param name="_Cell">Ячейка из которой будут перемещаться фишки</param>
  /// <param name="_ChipsCount">Количество фишек в пачке</param>
  /// <param name="_OnTakeChips">Вызывается когда пачка уже перемещена в грип</param>
  public void TakePlayerChips(TCPokerCell _Cell, int _ChipsCount, Action<bool> _OnTakeChips) {
    ChipsCount.Update(_ChipsCount, 0);

    m_Chips1TakeCallbacks.Add(
        (bool rightHand) => {
          if (_OnTakeChips != null) {
            _OnTakeChips(rightHand);
          }
      });

    // Targets the player's cell through a 0-based place, then plays the store animation.
    m_Setup.ReserveModifier(new CellModifierDescriptor(_Cell));
    SetInteger("Place", _Cell.Place);
    Trigger(TriggerNames.StoreChips, false);
  }

  /// <summary>
  /// Анимация скидывания проигравшей пачки чипов в лоток чипов для сбора проигранной игроками суммы ставок.
  /// </summary>
  /// <param name="_TrayIndex">Индекс в коллекции лотка в который нужно скинуть фишки (для перезаписи информации о лотке по типу фишки и стороне)</param>
  /// <param name="_ChipsCount">Количество чипов в пачке для переопределения высоты резьбы фишек при сбросе</param>
  /// <param name="_OnStageChips">Вызывается когда завершена стадия сбрасывания пачки в лоток</param>
  public void DropChipsToTray(int _TrayIndex, int _ChipsCount, Action _OnStageChips) {
    ChipsCount.Update(_ChipsCount, 0);

    m_Chips1StagedCallbacks.Add(
        (bool rightHand) => {
          // When the drop is staged the dealer is sent back toward idle and the caller continues.
          Trigger(TriggerNames.WaitForDecision, false);
          if (_OnStageChips != null) {
            _OnStageChips();
          }
        });

    m_Setup.ReserveModifier(new DealerTrayModifierDescriptor(_TrayIndex));
    Trigger(TriggerNames.DropChips, false);
  }

  public void SetGripLoseChipsWeight(float _MaxHandRange, float _Duration = 0.4f) {
    int layerIndex = m_DealerAnimator.GetLayerIndex(STORECHIPS_HAND_LAYER);
    // Ramps the store-chips layer from 0 up to the given weight and back down over the duration.
    UpDownLayerWeight(layerIndex, _MaxHandRange, 0, _Duration);
  }

  /// <summary>
  /// Переставляет карты из оставшихся у крупье и игроков в стопки сброшенных карт
  /// </summary>
  /// <param name="_OnFinish">Пост-выполнение</param>
  public void ResetCards(PlayerCardHand[] _PlayersCardHands, Action _OnFinish) {
    bool firstHand = false;
    bool secondHand = false;
    bool thirdHand = false;
    bool dealerCards = false;
    // Records which places have a hand in the array, not whether that hand holds cards.
    foreach (PlayerCardHand playerCardHand in _PlayersCardHands) {
      firstHand |= (playerCardHand.Place == 0);
      secondHand |= (playerCardHand.Place == 1);
      thirdHand |= (playerCardHand.Place == 2);
      dealerCards |= (playerCardHand.Place == DEALER_PLACE_INDEX);
    }

    // With no hands there is nothing to animate, so the caller finishes at once.
    if (!firstHand && !secondHand && !thirdHand && !dealerCards) {
      if (_OnFinish != null) {
        _OnFinish();
      }
      return;
    }

    m_DealerAnimator.SetBool("P1_HasCards", firstHand);
    m_DealerAnimator.SetBool("P2_HasCards", secondHand);
    m_DealerAnimator.SetBool("P3_HasCards", thirdHand);
    m_DealerAnimator.SetBool("D_HasCards", dealerCards);

    // Example keys: place 0, card index 0 gives "Pl1_3_C001"; the dealer's card at index 1 gives
    // "Pl4_1_C002".
    string resetCardNodeFormat = "Pl{0}_{1}_C0{2}";

    m_CardsFollowMap = new Dictionary<Card, Transform>();

    Card lastCardInDeck = null;
    foreach (PlayerCardHand playerCardHand in _PlayersCardHands) {
      foreach (Card card in playerCardHand.Cards) {
        int cardIndex = playerCardHand.GetCardIndex(card) + 1;
        
        string cardIndexStr = cardIndex.ToString("00");
        int resetNodeType = playerCardHand.Place >= 0 ? 3 : 1;
        string placeIndex = playerCardHand.Place >= 0 ? (playerCardHand.Place + 1).ToString() : "4";

        string resetCardNodeKey = string.Format(resetCardNodeFormat, placeIndex, resetNodeType, cardIndexStr);
        // A card with no matching node is logged and skipped, so it is neither tracked nor made
        // static.
        if (!m_ResetCardNodes.ContainsKey(resetCardNodeKey)) {
          Print.LogError("No transform for card reset place: " + resetCardNodeKey);
          continue;
        }

        Transform resetNode = m_ResetCardNodes[resetCardNodeKey];
        m_CardsFollowMap.Add(card, resetNode);
        card.Static = true;
      }

      // Picks the last card of the first hand processed; later hands do not replace it once it is
      // set.
      if (lastCardInDeck == null) {
        lastCardInDeck = playerCardHand.GetCard(playerCardHand.CardsCount - 1);
      }
    }

    // Hands are reset only after every card index has been read for the node keys.
    foreach (PlayerCardHand playerCardHand in _PlayersCardHands) {
      playerCardHand.Reset(false);
    }

    Trigger("ResetCards", false);

    // At the card stage every tracked card except lastCardInDeck is utilized. That card goes into
    // slot 0 and is taken by the hand.
    m_Card1StagedCallbacks.Add(() => {
      foreach (Card card in m_CardsFollowMap.Keys) {
        if (card != lastCardInDeck) {
          card.Utilize();
        }
      }
      m_CardsFollowMap = null;

      m_Cards[0] = lastCardInDeck;
      TakeCard(0);
    });

    // The caller finishes when the animator re-enters the idle start pose.
    AddStateEnterCallback(
        StateNames.StartPoseIdle,
        () => {
          if (_OnFinish != null) {
            _OnFinish();
          }
        });
  }

  public void WaitForDecision(Action _OnFinish) {
    // Already idle: the callback runs at once and no trigger is fired.
    if (InState(StateNames.StartPoseIdle)) {
      if (_OnFinish != null) {
        _OnFinish();
      }
      return;
    }

    // Pending triggers are reset first so that only WaitForDecision is set when the dealer returns
    // to idle.
    ResetTriggers();
    AddStateEnterCallback(
        StateNames.StartPoseIdle, 
        () => {
          Print.Log("WaitForDecision stage enter");
          if (_OnFinish != null) {
            _OnFinish();
          }
        });
    Trigger(TriggerNames.WaitForDecision, true);
  }

  public void OpenDealerCards(List<Card> _Cards, Action _OnFinish) {
    // Slots 0 and 1 are used for the card being pulled, so dealer cards are stored from slot 2
    // onward.
    int cardIndex = 2;
    foreach (Card card in _Cards) {
      m_Cards[cardIndex++] = card;
    }

    Trigger(TriggerNames.OpenCards, false);
    AddStateEnterCallback(StateNames.StartPoseIdle, _OnFinish);
  }

  public void DealAllCard(List<Card> _DealerCards, List<Card>[] _PlayersCards, Action _OnFinish) {
    // Dealing needs exactly three player lists; any other length returns without calling
    // _OnFinish.
    if (_PlayersCards.Length != 3) {
      return;
    }


    // Each place starts only when the previous one finishes, in the order place 0, 1, 2 and then
    // the dealer.
    DealCards(0, _PlayersCards[0], () => {
        DealCards(1, _PlayersCards[1], () => {
            DealCards(2, _PlayersCards[2], () => {
                DealCards(DEALER_PLACE_INDEX, _DealerCards, _OnFinish);
              });
          });
      });

    // The whole callback chain is in place before the deal starts.
    Trigger(TriggerNames.StartDeal, false);
  }

  protected override void OnTapShuffleMachine() {
    base.OnTapShuffleMachine();

    if (OnShuffleMachineTapped != null) {
      OnShuffleMachineTapped();
    }
  }

  protected override void OnTakeDiscardCards() {
    base.OnTakeDiscardCards();

    if (OnDiscardCardsTaken != null) {
      OnDiscardCardsTaken();
    }
  }

  protected override void OnPlaceDiscardCards() {
    base.OnPlaceDiscardCards();

    if (OnDiscardCardsPlaced != null) {
      OnDiscardCardsPlaced();
    }
  }

  private void DealCards(int _PlayerIndex, List<Card> _Cards, Action _OnFinish) {
    // A null or empty list skips this place and continues the chain at once.
    if (_Cards == null || _Cards.Count <= 0) {
      if (_OnFinish != null) {
        _OnFinish();
      }
      return;
    }

    // Cards are hidden and made non-static until the deal animation takes them.
    foreach (Card card in _Cards) {
      card.Static = false;
      card.gameObject.SetActive(false);
    }

    PullCards(_Cards, () => {
        string stageName = _PlayerIndex >= 0 ? string.Format(StateNames.DealCards, _PlayerIndex + 1) : StateNames.DealCardsDealer;
        AddStateEnterCallback(
            stageName,
            () => {
              // Slots 0 and 1 are cleared and the cards are stored from slot 2. OnTakeCard then
              // runs for every slot from 0 to Count+1, the two empty slots included.
              m_Cards[0] = null;
              m_Cards[1] = null;
              for (int i = 0; i < _Cards.Count; ++i) {
                m_Cards[i + 2] = _Cards[i];
              }

              for (int i = 0; i < _Cards.Count + 2; ++i) {
                OnTakeCard(i);
              }

              if (_OnFinish != null) {
                _OnFinish();
              }
            });

        string triggerName = _PlayerIndex >= 0 ? string.Format(TriggerNames.DealCards, _PlayerIndex + 1) : TriggerNames.DealCardsDealer;
        Trigger(triggerName, false);
      });
  }

  private void PullCards(List<Card> _Cards, Action _OnFinish) {
    if (_Cards == null || _Cards.Count < 1) {
      if (_OnFinish != null) {
        _OnFinish();
      }
      return;
    }

    int count = 0;

    // Declared as null first so the lambda can refer to itself when it registers the next pull.
    Action pullOne = null;
    // Each entry into the pull state counts one card. Example with 3 cards: the first and second
    // entries load cards 1 and 2 into slots 0 and 1 and fire another pull, and the third entry
    // finishes.
    pullOne = () => {
      AddStateEnterCallback(
        StateNames.PullCard,
        () => {
          ++count;
          if (count >= _Cards.Count) {
            if (_OnFinish != null) {
              _OnFinish();
            }
          } else {
            m_Cards[0] = _Cards[count];
            m_Cards[1] = _Cards[count];
            Trigger(TriggerNames.PullCard, false);
            pullOne();
          }
        });
    };

    pullOne();
  }

  override protected void OnTakeCard(int _Index) {
    // TakeCard is queued through InvokeDeffered rather than called from inside the animation
    // event.
    InvokeDeffered(new List<Action>() {
      () => TakeCard(_Index)
      }
      );
  }

  override protected void OnPlaceCard(int _Index) {
    InvokeDeffered(new List<Action>() {
      () => PlaceCard(_Index)
      }
      );
  }

  private void UpDownLayerWeight(int _LayerIndex, float _UpWeight, float _DownWeight, float _Duration) {
    if (_LayerIndex < 0) {
      return;
    }

    // A zero or negative duration skips the ramp and applies the down weight directly.
    if (_Duration <= 0.0f) {
      m_DealerAnimator.SetLayerWeight(_LayerIndex, _DownWeight);
      return;
    }

    StartCoroutine(Coroutines.Update(
      (float phase) => {
        // Phase is folded into a triangle, so the weight rises to the up value at phase 0.5 and
        // falls back. Example: phase 0.75 is treated as 0.25, which gives the midpoint between
        // down and up.
        if (phase >= 0.5f) {
          phase = 1.0f - phase;
        }
        float weight = Mathf.Lerp(_DownWeight, _UpWeight, 2.0f * phase);
        m_DealerAnimator.SetLayerWeight(_LayerIndex, weight);
      }
      , _Duration));
  }

  private void SetLayerWeight(int _LayerIndex, float _Weight, float _Duration = -1.0f) {
    if (_LayerIndex < 0) {
      return;
    }

    // The default duration of -1 applies the weight immediately.
    if (_Duration <= 0.0f) {
      m_DealerAnimator.SetLayerWeight(_LayerIndex, _Weight);
      return;
    }

    // The fade starts from the layer's current weight, not from 0.
    float startWeight = m_DealerAnimator.GetLayerWeight(_LayerIndex);
    StartCoroutine(Coroutines.Update(
      (float phase) => {
        m_DealerAnimator.SetLayerWeight(_LayerIndex, Mathf.Lerp(startWeight, _Weight, phase));
        }
        , _Duration));
  }

  private void OnPlayOnRightHandSound(string _Track) {
    if (OnRightHandChipSound != null) {
      // Sends the track with the right-hand chip point and the current chip count, which the chip
      // methods set before their animations.
      OnRightHandChipSound(_Track, RightHandChipsPoint, ChipsCount);
    }
  }

  private void OnPlayOnLeftHandSound(string _Track) {
    if (OnLeftHandChipSound != null) {
      OnLeftHandChipSound(_Track, LeftHandChipsPoint, ChipsCount);
    }
  }

  private void OnPlayCollectOneCardSound(int _CardIndex) {
    if (OnCollectOneCardSound != null) {
      // The card collect sound is also positioned at the right-hand chip point.
      OnCollectOneCardSound(_CardIndex, RightHandChipsPoint);
    }
  }
}
