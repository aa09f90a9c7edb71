/*
 * Plays the dealer's shuffle with 40 cards taken from the discard box, filled up with random cards
 * when the box holds fewer. Start passes the list reversed, together with its middle card, first
 * card and the yellow card, to the dealer animation, which pops the action at its end. When the
 * shoe cards are staged, the shoe display is reset from the given shoe and the yellow card is
 * released.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class BaccaratDealerShuffleAction : GameActions.GameAction
{
  public const int COUNT_CARDS_IN_SHUFFLE = 40;
  private Baccarat m_Bcc;
  private BaccaratDealerCardHand m_CardHand;
  private bool m_Instant;
  private Action m_OnStart;
  private Action m_OnFinish;
  private List<CardInfo> m_Cards;
  private ShoeInfo m_Shoe;

  public BaccaratDealerShuffleAction(
    Baccarat _Bcc,
    ShoeInfo _Shoe,
    BaccaratDealerCardHand _CardHand,
    Action _OnStart,
    Action _OnFinish,
    bool _Instant = false)
  {
    this.m_Bcc = _Bcc;
    this.m_CardHand = _CardHand;
    this.m_OnStart = _OnStart;
    this.m_OnFinish = _OnFinish;
    this.m_Instant = _Instant;
    this.m_Shoe = _Shoe;
  }

  public override void Start()
  {
    this.m_Cards = new List<CardInfo>();
    Random random = new Random();
    for (int index = 0; index < COUNT_CARDS_IN_SHUFFLE; ++index)
    {
      CardInfo _Card;
      // Discard cards are used in order; every slot past the box's count gets a card with a random
      // suit and value drawn from System.Random.
      if (this.m_Bcc.TableSetup.DiscardCardsBox.Cards.Count > index)
        _Card = this.m_Bcc.TableSetup.DiscardCardsBox.Cards[index];
      else
        _Card = new CardInfo((CardSuite) random.Next(1, 4), (CardValue) random.Next(2, 15));
      this.m_Cards.Add(_Card);
    }
    // Index (40 - 1) * 0.5 truncates to 19, the middle card; firstCard is the first card.
    CardInfo middleCard = this.m_Cards[(int) ((double) (this.m_Cards.Count - 1) * 0.5)];
    CardInfo firstCard = this.m_Cards[0];
    List<CardInfo> reversedCards = this.m_Cards.ToList<CardInfo>();
    reversedCards.Reverse();
    this.m_Bcc.Dealer.DealerShuffleCards(reversedCards.ToArray(), this.m_CardHand.YellowCard, middleCard, firstCard, (Action) (() =>
    {
      if (this.m_OnStart == null)
        return;
      this.m_OnStart();
    }), new Action(this.OnDiscardCardsTaked), new Action(this.OnShooseCardsTaked), new Action(this.OnShooseCardsStaged), new Action(this.Pop), this.m_Instant);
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
    this.Stop();
  }

  private void OnShooseCardsTaked()
  {
  }

  private void OnDiscardCardsTaked()
  {
  }

  private void OnShooseCardsStaged()
  {
    this.m_Bcc.TableSetup.BaccaratGameShoose.Reset(this.m_Shoe, true);
    this.m_CardHand.UtilizeYellowCard();
  }
}
