/*
 * Assigns the given card info to the dealer's closed card when the animator returns one. It then
 * pops straight from Start, so the action ends within a single step.
 */
using UnityEngine;

public class BlackjackDealerSetClosedCard : GameActions.GameAction {

  private Blackjack m_BJ;
  private CardInfo m_CardInfo;

  public BlackjackDealerSetClosedCard( Blackjack _BJ, CardInfo _CardInfo ) {
    m_BJ = _BJ;
    m_CardInfo = _CardInfo;
  }

  public override void Start() {
      var _Card = m_BJ.DealerAnimator.GetClosedDealerCard();
      if( _Card != null ) {
        _Card.Info = m_CardInfo;
      }
      Pop();
  }

  public override void Stop() {
  }

  public override void Update() {
  }

  public override void Abort() {
  }
}
