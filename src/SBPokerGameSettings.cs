/*
 * Stages a benchmark scene on the poker table. It applies the benchmark's shadow type and shader
 * level, deals three blank cards to every player hand and to the dealer, and opens the dealer's
 * three cards. Mid-test the camera spectates, and afterwards all hands and the dealer animator are
 * reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SBPokerGameSettings : BaseGameSettings
{
	protected override object DoTestActions(SceneTable _SceneTable, BenchmarkResult _Result)
	{
		var table = _SceneTable as SBPoker;

		ShadowSystem.ShadowType = _Result.ShadowType;
		GraphicSettings.ShaderLevel = _Result.ShaderLevel;

		table.GUICamera.ShowPlace(0);

		var cards = new List<DealCardsInfo>();

		foreach (var playerHand in table.PlayerCardHands)
		{
			cards.Add(new DealCardsInfo(playerHand, new CardInfo[3]));
		}

		Func<DealCardsInfo>[] listFunc = new Func<DealCardsInfo>[cards.Count];

		for (int i = 0; i < cards.Count; i++)
		{
			// Copying i gives each lambda its own index; capturing the loop variable directly
			// would make every function read cards[cards.Count] once the loop ends.
			int index = i;
			listFunc[i] = () => cards[index];
		}

		table.DealerAnimator.DealCards(listFunc, () => new DealCardsInfo(table.DealerCardHand, new CardInfo[3]), CardSet.CardBackStyle.RED);

		for (int i = 0; i < 3; i++)
		{
			// Each of the dealer's three slots is opened with the same card, the Ace of Diamonds.
			table.DealerAnimator.OpenCard(table.DealerCardHand, new CardInfo(CardSuite.Diamonds, CardValue.Ace), i);
		}
			
		return null;
	}

	protected override void MiddleTestActions(SceneTable _SceneTable)
	{
		SBPoker table = _SceneTable as SBPoker;
		table.GUICamera.Spectate();
	}

	protected override void DoPostTest(SceneTable _SceneTable, object _Data)
	{
		SBPoker table = _SceneTable as SBPoker;

		// Hands are reset with true here, unlike the false used when the dealer collects cards.
		foreach (var handTest in table.PlayerCardHands)
			handTest.Reset(true);

		table.DealerCardHand.Reset(true);

		table.DealerAnimator.HardReset();
	}
}
