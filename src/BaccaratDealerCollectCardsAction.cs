/*
 * Moves the dealt player and bank cards off the table with the dealer's collect animation, then
 * hides them. Start reads both hands and gives the dealer a chain of callbacks. Taking a hand
 * turns on per-frame re-parenting of its cards onto the dealer's card bones in Update, and
 * finishing the table move turns that off. Staging puts each card back under its earlier parent
 * and deactivates it, and the dealer's finish callback pops the action. Stop reports completion,
 * and Abort also resets the dealer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BaccaratDealerCollectCardsAction : GameActions.GameAction
{
  private Baccarat m_Bcc;
  private Action m_OnStart;
  private Action m_OnFinish;
  private List<Card> m_PCards;
  private List<Card> m_BCards;
  private Transform m_PrevParent;
  private BaccaratDealerCardHand m_CardHand;
  private bool m_Instant;
  private bool m_BindBank;
  private bool m_BindPlayer;

  public BaccaratDealerCollectCardsAction(
    Baccarat _Bcc,
    BaccaratDealerCardHand _CardHand,
    Action _OnStart = null,
    Action _OnFinish = null,
    bool _Instant = false)
  {
    this.m_OnStart = _OnStart;
    this.m_OnFinish = _OnFinish;
    this.m_Instant = _Instant;
    this.m_Bcc = _Bcc;
    this.m_CardHand = _CardHand;
  }

  public override void Start()
  {
    if (this.m_OnStart != null)
      this.m_OnStart();
    this.m_PCards = this.m_CardHand.GetCards(BaccaratCardPlaceInfo.CardOwner.PLAYER);
    this.m_BCards = this.m_CardHand.GetCards(BaccaratCardPlaceInfo.CardOwner.BANK);
    // When nothing has been dealt, or in instant mode, the action pops at once and no collect
    // callback runs, so the cards stay where they are.
    if (this.m_Instant || this.m_PCards.Count + this.m_BCards.Count == 0)
    {
      this.Pop();
    }
    else
    {
      this.m_Bcc.Dealer.CollectCards(this.m_PCards, this.m_BCards, this.m_Instant, (Action) null, new Action(this.Pop), (Action) (() => this.OnPlayerCardsTaked()), (Action) (() => this.OnBankerCardsTaked()), new Action(this.OnCardsStaged), new Action(this.OnFinishMovingCardsOnTable), new Action(this.OnAllCardsStaged));
    }
  }

  public override void Stop()
  {
    this.InternalUpdate(true);
  }

  public override void Update()
  {
    // Binding is redone every frame while a hand's flag is set, from its take callback until
    // OnFinishMovingCardsOnTable clears both flags.
    if (this.m_BindBank)
      this.BindWithBones(BaccaratCardPlaceInfo.CardOwner.BANK);
    if (!this.m_BindPlayer)
      return;
    this.BindWithBones(BaccaratCardPlaceInfo.CardOwner.PLAYER);
  }

  public override void Abort()
  {
    this.Stop();
    this.m_Bcc.Dealer.Reset();
  }

  private void OnAllCardsStaged()
  {
    this.m_Bcc.TableSetup.DiscardCardsBox.Reset(((BaccaratTableInfo) this.m_Bcc.Session.Table).Shoe, 0);
  }

  private void OnFinishMovingCardsOnTable()
  {
    this.m_BindBank = false;
    this.m_BindPlayer = false;
  }

  private void OnCardsStaged()
  {
    for (int index = 0; index < this.m_PCards.Count; ++index)
    {
      Card mPCard = this.m_PCards[index];
      // Every card goes back under the single parent captured by the first bind, then is hidden.
      mPCard.transform.parent = this.m_PrevParent;
      mPCard.Static = false;
      mPCard.gameObject.SetActive(false);
    }
    for (int index = 0; index < this.m_BCards.Count; ++index)
    {
      Card mBCard = this.m_BCards[index];
      mBCard.transform.parent = this.m_PrevParent;
      mBCard.Static = false;
      mBCard.gameObject.SetActive(false);
    }
  }

  private void BindWithBones(BaccaratCardPlaceInfo.CardOwner _Type)
  {
    foreach (Card card in this.m_CardHand.GetCards(_Type))
    {
      int place = this.m_CardHand.GetPlace(card);
      int cardBoneIndex = this.GetCardBoneIndex(place);
      Transform cardsBone = this.m_Bcc.Dealer.CardsBones[cardBoneIndex];
      // Only the first bound card's original parent is remembered, and OnCardsStaged restores
      // every card under it.
      if ((UnityEngine.Object) this.m_PrevParent == (UnityEngine.Object) null)
        this.m_PrevParent = card.transform.parent;
      // Passing true keeps the card's world pose as it becomes a child of the bone, so it follows
      // the bone from where it lies.
      card.transform.SetParent(cardsBone, true);
    }
  }

  private void OnBankerCardsTaked()
  {
    this.m_BindBank = true;
    this.BindWithBones(BaccaratCardPlaceInfo.CardOwner.BANK);
  }

  private void OnPlayerCardsTaked()
  {
    this.m_BindPlayer = true;
    this.BindWithBones(BaccaratCardPlaceInfo.CardOwner.PLAYER);
  }

  /// <summary>
  /// Places 0, 1 and 5 map to the same bone index, 2 maps to 4, 3 to 2 and 4 to 3; any other place
  /// falls back to bone 0.
  /// </summary>
  private int GetCardBoneIndex(int _Place)
  {
    switch (_Place)
    {
      case 0:
        return 0;
      case 1:
        return 1;
      case 2:
        return 4;
      case 3:
        return 2;
      case 4:
        return 3;
      case 5:
        return 5;
      default:
        return 0;
    }
  }

  private void InternalUpdate(bool _Stop)
  {
    if (!_Stop || this.m_OnFinish == null)
      return;
    this.m_OnFinish();
  }
}
