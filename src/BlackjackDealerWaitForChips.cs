/*
 * Pops once the dealer animator reports that chip animations are done. Start checks at once, so
 * the action can end without waiting a frame.
 */
using UnityEngine;

public class BlackjackDealerWaitForChips : GameActions.GameAction {

  private Blackjack m_BJ;

  public BlackjackDealerWaitForChips( Blackjack _BJ ) {
    m_BJ = _BJ;
  }

  public override void Start() {
      Update();
  }

  public override void Stop() {
  }

  public override void Update() {
      if( m_BJ.DealerAnimator.ChipAnimationsAreDone() ) {
        Pop();
      }
  }

  public override void Abort() {
  }
}
