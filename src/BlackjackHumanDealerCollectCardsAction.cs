/*
 * Collects the dealt cards. After the start callback it gets the hands from the supplier and hands
 * them to the dealer's ResetCards with a callback that pops. With no hands it pops at once. Stop
 * runs the finish callback and Abort resets the dealer.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlackjackHumanDealerCollectCardsAction : GameActions.GameAction {
  private const float RESET_DELAY = 0.14f;
  private const float ANIMATION_MOVE_LENGTH = 0.28f;
  private const float ANIMATION_ROTATE_LENGTH = 0.16f;
  private const float DIV = 1.08f;
  private const float CARD_WIDTH = 0.002f;

  private Blackjack m_BJ;
  private float m_StartTime;

  private System.Action m_OnStart;
  private System.Action m_OnFinish;

  public delegate List< Card > GetCardDelegate();
  private System.Func< BlackjackDealerAnimator.Hand [] > m_GetHands;

  public BlackjackHumanDealerCollectCardsAction( Blackjack _BJ, System.Func< BlackjackDealerAnimator.Hand [] > _GetHands, System.Action _OnStart, System.Action _OnFinish ) {
    m_BJ = _BJ;
    m_OnStart = _OnStart;
    m_OnFinish = _OnFinish;
    m_GetHands = _GetHands;
  }

  public override void Start() {
    if( m_OnStart != null ) {
      m_OnStart();
    }

    // The supplier is called in Start rather than in the constructor, so it returns the hands as
    // they are when the action actually runs.
    var _Hands = m_GetHands();
    if( _Hands == null || _Hands.Length == 0 ) {
      Pop();
      return;
    }

    m_BJ.Dealer.ResetCards( _Hands, () => { Pop(); } );
  }

  public override void Stop() {
    if( m_OnFinish != null ) {
      m_OnFinish();
    }
  }

  public override void Update() {
  }

  public override void Abort() {
    m_BJ.Dealer.Reset();
  }
}
