/*
 * Deals one card: Start fetches a card object for the place given in the card info and hands it to
 * the dealer's deal animation, which pops the action when it is done.
 */
using System;

public class BaccaratDealerPDealAction : GameActions.GameAction
{
  private Baccarat m_Bcc;
  private BaccaratCardPlaceInfo m_NewCardInfo;
  private Card m_NewCard;
  private Action m_OnStart;
  private Action m_OnFinish;
  private Action<Card> m_OnFinishDealCard;
  private bool m_StartMoving;
  private bool m_Instant;

  public BaccaratDealerPDealAction(
    Baccarat _Bcc,
    BaccaratCardPlaceInfo _NewCardInfo,
    Action _OnStart = null,
    Action _OnFinish = null,
    Action<Card> _OnFinishDealCard = null,
    bool _Instant = false)
  {
    this.m_Bcc = _Bcc;
    this.m_NewCardInfo = _NewCardInfo;
    this.m_OnStart = _OnStart;
    this.m_OnFinish = _OnFinish;
    this.m_OnFinishDealCard = _OnFinishDealCard;
    this.m_Instant = _Instant;
  }

  public override void Start()
  {
    this.m_NewCard = this.m_Bcc.DealerAnimator.FetchCard(this.m_NewCardInfo.CardInfo, this.m_NewCardInfo.Place, this.m_NewCardInfo.PlaceType);
    // The start callback is passed on to the dealer rather than invoked here, and the per-card
    // callback is wrapped so that it may be null.
    this.m_Bcc.Dealer.DealP(this.m_NewCard, this.m_Instant, this.m_OnStart, new Action(this.Pop), (Action<Card>) (c =>
    {
      if (this.m_OnFinishDealCard == null)
        return;
      this.m_OnFinishDealCard(c);
    }));
  }

  public override void Stop()
  {
    if (this.m_OnFinish == null)
      return;
    this.m_OnFinish();
  }

  public override void Update()
  {
  }

  public override void Abort()
  {
    // Abort only reports completion and does not reset the dealer.
    this.Stop();
  }
}
