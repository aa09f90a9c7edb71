/*
 * Sets up the graphics benchmark for the baccarat scene: a map from coefficients to shadow and
 * shader levels, plus the actions run during a test. DoTestActions applies the candidate levels,
 * fetches six cards and starts a chained dealer animation of four base cards, a third bank card, a
 * third player card and a final collect, then returns the list of fetched cards. DoPostTest
 * expects that list as its data, utilizes the cards and hard-resets the dealer animator.
 * MiddleTestActions puts the GUI camera into spectate mode.
 */
using System.Collections.Generic;

public class BaccaratGameSettings : BaseGameSettings
{
    /// <summary>
    /// Each read builds a new two-entry dictionary; how the coefficient keys are used is up to the
    /// base class.
    /// </summary>
    protected override Dictionary<float, BenchmarkResult> DistributionCoeff
    {
        get
        {
            return new Dictionary<float, BenchmarkResult>
			{
				{
					0.4f,
					new BenchmarkResult(ShadowLevelType.SOFT_SHADOWS_4, ShaderLevelType.HIGH)
				},
				{
					0.17f,
					new BenchmarkResult(ShadowLevelType.HARD_SHADOWS, ShaderLevelType.HIGH)
				}
			};
        }
    }

    private CardInfo GetMockCardInfo(CardSuite _Sute, CardValue _Value)
    {
        return new CardInfo(_Sute, _Value);
    }

    protected override void MiddleTestActions(SceneTable _SceneTable)
    {
        // The as-cast yields null for a table that is not Baccarat, and the next line then throws.
        var baccarat = _SceneTable as Baccarat;
        baccarat.GUICamera.Spectate();
    }

    protected override void DoPostTest(SceneTable _SceneTable, object _Data)
    {
        var baccarat = _SceneTable as Baccarat;
        var list = _Data as List<Card>;
        // Data that is not a card list, including null, skips the cleanup but the animator is
        // still reset.
        if (list != null)
        {
            foreach (var card in list)
            {
                card.Utilize();
            }
        }
        baccarat.DealerAnimator.HardReset();
    }

    protected override object DoTestActions(SceneTable _SceneTable, BenchmarkResult _Result)
    {
        var bcc = _SceneTable as Baccarat;
        ShadowSystem.ShadowType = _Result.ShadowType;
        GraphicSettings.ShaderLevel = _Result.ShaderLevel;
        bcc.GUICamera.ShowPlace(true);
        var list = new List<Card>();
        var baseCards = new List<Card>();
        // Base cards go to places 0 and 1 for the player and 3 and 4 for the bank; the third cards
        // use places 2 and 5.
        baseCards.Add(bcc.DealerAnimator.FetchCard(GetMockCardInfo(CardSuite.Clubs, CardValue.Ace), 0, BaccaratCardPlaceInfo.CardOwner.PLAYER));
        baseCards.Add(bcc.DealerAnimator.FetchCard(GetMockCardInfo(CardSuite.Clubs, CardValue.Ace), 1, BaccaratCardPlaceInfo.CardOwner.PLAYER));
        baseCards.Add(bcc.DealerAnimator.FetchCard(GetMockCardInfo(CardSuite.Clubs, CardValue.Ace), 3, BaccaratCardPlaceInfo.CardOwner.BANK));
        baseCards.Add(bcc.DealerAnimator.FetchCard(GetMockCardInfo(CardSuite.Clubs, CardValue.Ace), 4, BaccaratCardPlaceInfo.CardOwner.BANK));
        list.AddRange(baseCards);
        var cardInfo = new CardInfo(CardSuite.Diamonds, CardValue.Ace);
        var newPlayerCard = bcc.DealerAnimator.FetchCard(cardInfo, 2, BaccaratCardPlaceInfo.CardOwner.PLAYER);
        list.Add(newPlayerCard);
        var cardInfo2 = new CardInfo(CardSuite.Diamonds, CardValue.Ace);
        var newBankCard = bcc.DealerAnimator.FetchCard(cardInfo2, 5, BaccaratCardPlaceInfo.CardOwner.BANK);
        list.Add(newBankCard);
        // Only the four base cards are dealt here; the completion delegate deals the bank's third
        // card, whose own completion deals the player's third card and then collects both sides.
        bcc.Dealer.Deal4CardsStartFinish(baseCards.ToArray(), new []
		{
			0,
			1,
			2,
			3
		}, null, -1, 1, false, null, delegate
		{
			bcc.Dealer.DealB(newBankCard, false, null, delegate
			{
				// baseCards grows only inside callbacks, after ToArray has already copied the four
				// base cards for the deal call.
				baseCards.Add(newBankCard);
				bcc.Dealer.DealP(newPlayerCard, false, null, delegate
				{
					baseCards.Add(newPlayerCard);
					bcc.DealerAnimator.WaitForDecision(false);
					var cardsForPlace = bcc.DealerAnimator.GetCardsForPlace(BaccaratCardPlaceInfo.CardOwner.PLAYER);
					var cardsForPlace2 = bcc.DealerAnimator.GetCardsForPlace(BaccaratCardPlaceInfo.CardOwner.BANK);
					bcc.Dealer.CollectCards(cardsForPlace, cardsForPlace2, false, null, delegate
					{
						bcc.DealerAnimator.WaitForDecision(false);
					}, null, null, null, null, null);
				}, null);
			}, null);
		}, null, null);
        // Returns as soon as the deal is started, before the callback chain finishes, with all six
        // cards in the list.
        return list;
    }
}
