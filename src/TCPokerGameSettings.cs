/*
 * Runs a graphics benchmark on a poker table scene. It applies the tested shadow and shader
 * levels, deals three face-down red-backed cards to each player hand and to the dealer, and
 * reveals the dealer's cards. Separate hooks switch the camera to spectate and reset every hand
 * and the dealer animator afterwards.
 */
using System.Collections.Generic;

public class TCPokerGameSettings : BaseGameSettings {
  public TCPokerGameSettings() {
  }

  protected override object DoTestActions(SceneTable _SceneTable, BenchmarkResult _Result) {
    // The cast gives null for any other scene type, so each of these hooks expects the scene to be
    // a TCPoker.
    TCPoker poker = _SceneTable as TCPoker;

    ShadowSystem.ShadowType = _Result.ShadowType;
    GraphicSettings.ShaderLevel = _Result.ShaderLevel;

    poker.GUICamera.ShowPlace(0, false);
    poker.DealerAnimator.Deal(
            () => {
              List<DealCardsInfo> dealOnePlayer = new List<DealCardsInfo>();
              foreach (PlayerCardHand playerCards in poker.PlayerCardHands) {
                // Each array has three slots and no card values are assigned here, since the deal
                // only needs face-down cards.
                dealOnePlayer.Add(new DealCardsInfo(playerCards, new CardInfo[3]));
              }
              return dealOnePlayer.ToArray();
            },
            () => new DealCardsInfo(poker.DealerCardHand, new CardInfo[3]),
            CardSet.CardBackStyle.RED);
    poker.DealerAnimator.OpenDealerCards(
        poker.DealerCardHand,
        new CardInfo[] {
          new CardInfo(CardSuite.Clubs, CardValue.Ace),
          new CardInfo(CardSuite.Clubs, CardValue.Ace),
          new CardInfo(CardSuite.Clubs, CardValue.Ace)},
        null);
    return null;
  }

  protected override void MiddleTestActions(SceneTable _SceneTable) {
    TCPoker poker = _SceneTable as TCPoker;
    poker.GUICamera.Spectate();
  }

  protected override void DoPostTest(SceneTable _SceneTable, object _Data) {
    TCPoker poker = _SceneTable as TCPoker;
    foreach (PlayerCardHand playerCards in poker.PlayerCardHands) {
      playerCards.Reset(true);
    }
    
    poker.DealerCardHand.Reset(true);
    poker.DealerAnimator.HardReset();
  }
}
