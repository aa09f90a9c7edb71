/*
 * Deals one card to a hand. It fetches a card object for the card info, parents it under the
 * hand's card root, places it at the shoe and adds it as the hand's next card. The dealer then
 * animates either an initial deal or a hit. Both paths pop from the dealer's completion callback
 * after marking the card as in hand. Stop runs the finish callback and Abort resets the dealer.
 */
using UnityEngine;

public class BlackjackHumanDealerDealAction : GameActions.GameAction {
  private const float ANIMATION_LENGTH = 0.2f;
  public const float CARD_MOVE_ANIMATION_LENGTH = 0.15f;

  private Card m_Card;
  private CardInfo m_CardInfo;

  private Blackjack m_BJ;

  private float m_StartTime;
  private bool m_TakeAfterHit;

  private BlackjackDealerAnimator.Hand m_Hand;
  private bool m_Instant;

  private System.Action m_OnStart;
  private System.Action m_OnFinish;

  public BlackjackHumanDealerDealAction( Blackjack _BJ, CardInfo _CardInfo, System.Action _OnStart, System.Action _OnFinish, bool _Instant, BlackjackDealerAnimator.Hand _Hand, bool _TakeAfterHit = false ) {
    m_Instant = _Instant;
    m_BJ = _BJ;
    m_CardInfo = _CardInfo;
    m_Hand = _Hand;

    m_OnStart = _OnStart;
    m_OnFinish = _OnFinish;

    m_TakeAfterHit = _TakeAfterHit;
  }

  public override void Start() {
    if( m_OnStart != null ) {
      m_OnStart();
    }

    m_Card = m_BJ.DealerAnimator.FetchCard( m_CardInfo );
    m_Card.transform.position = m_Hand.CardRoot.position;
    m_Card.transform.parent = m_Hand.CardRoot;
    // The card is placed at the shoe after parenting, so the dealer's animation carries it from
    // the shoe to the hand.
    m_Card.transform.position = m_BJ.TableSetup.Shoose.position;
    m_Card.ViewInHand = false;

    // The count is taken before adding, so a hand's first card gets index 0.
    int _CardIndex = m_Hand.CardsCount();
    m_Hand.AddCard( m_Card, _CardIndex );

    Card _SplitCard = null;
    // At place index 3, dealing the second card also passes the hand's first card to Deal.
    if( m_Hand.HandDesc.PlaceIndex == 3 && _CardIndex == 1 ) {
        _SplitCard = m_Hand.GetCard( 0 );
    }

    // The first two cards (index 0 or 1) of a hand with at most one sub-hand go through Deal. Any
    // later card, or any card of a split hand, goes through Hit; for example a third card with
    // index 2 is a hit.
    if( _CardIndex <= 1 && ( m_Hand.HandDesc.Hands == null || m_Hand.HandDesc.Hands.Length <= 1 ) ) {
        m_BJ.Dealer.Deal( m_Card, _SplitCard, m_Hand.HandDesc, _CardIndex, m_Instant, () => {
          m_Card.ViewInHand = true;
          Pop();
        } );
    } else {
      m_BJ.Dealer.Hit( m_Hand.HandDesc, _CardIndex, m_Card, m_TakeAfterHit, m_Instant, () => {
          m_Card.ViewInHand = true;
          Pop();
      } );
    }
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
