/*
 * Runs the start callback, then pops from Update once the dealer animator reports that no cards
 * are animating. With the instant flag it pops straight from Start, and Stop runs the finish
 * callback.
 */
using UnityEngine;

public class BlackjackDealerWait : GameActions.GameAction {

  private Blackjack m_BJ;
  private bool m_Instant;

  private System.Action m_OnStart;
  private System.Action m_OnFinish;

  public BlackjackDealerWait( Blackjack _BJ, System.Action _OnStart, System.Action _OnFinish, bool _Instant = false ) {
    m_Instant = _Instant;
    m_BJ = _BJ;

    m_OnStart = _OnStart;
    m_OnFinish = _OnFinish;
  }

  public override void Start() {

    if( m_OnStart != null ) {
      m_OnStart();
    }

    if( m_Instant ) {
      Pop();
    }
  }

  public override void Stop() {
    if( m_OnFinish != null ) {
      m_OnFinish();
    }
  }

  public override void Update() {
    if( !m_BJ.DealerAnimator.CardsIsAnimating() ) {
      Pop();
    }
  }

  public override void Abort() {
  }
}
