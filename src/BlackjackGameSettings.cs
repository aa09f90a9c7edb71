/*
 * Runs a graphics benchmark on the blackjack table. A score table maps thresholds to shadow and
 * shader levels. DoTestActions applies one candidate result, shows place 0 and deals three
 * prefetched cards to hand 0 in a chained animation. DoPostTest expects the list that
 * DoTestActions returns as its data argument: it releases those cards and hard-resets the dealer
 * animator. MiddleTestActions switches the GUI camera to spectating.
 */
using System.Collections.Generic;

using UnityEngine;

public class BlackjackGameSettings : BaseGameSettings
{
	public BlackjackGameSettings()
	{
	}

	/// <summary>
	/// The table is rebuilt on every read. HD builds use keys 0.75 and 0.65, and other builds use
	/// 0.60 and 0.35. In both, the higher key maps to four-sample soft shadows and the lower key to
	/// hard shadows, each with high shaders.
	/// </summary>
	protected override Dictionary<float, BenchmarkResult> DistributionCoeff
	{
		get
		{
			Dictionary<float, BenchmarkResult> dictionary = new Dictionary<float, BenchmarkResult>();

			if( AppConfig.IS_HD )
			{
				dictionary.Add( 0.75f, new BenchmarkResult( ShadowLevelType.SOFT_SHADOWS_4, ShaderLevelType.HIGH ) );
				dictionary.Add( 0.65f, new BenchmarkResult( ShadowLevelType.HARD_SHADOWS, ShaderLevelType.HIGH ) );
			}
			else
			{
				dictionary.Add( 0.60f, new BenchmarkResult( ShadowLevelType.SOFT_SHADOWS_4, ShaderLevelType.HIGH ) );
				dictionary.Add( 0.35f, new BenchmarkResult( ShadowLevelType.HARD_SHADOWS, ShaderLevelType.HIGH ) );
			}

			return dictionary;
		}
	}

	#region BaseSettings overrides

	protected override object DoTestActions( SceneTable _SceneTable, BenchmarkResult _Result )
	{
		Blackjack bj = _SceneTable as Blackjack;

		// Both levels are set before any animation starts, so the dealing below renders with the
		// levels under test.
		ShadowSystem.ShadowType = _Result.ShadowType;
		GraphicSettings.ShaderLevel = _Result.ShaderLevel;

		( _SceneTable.GUICamera as GUICameraBlackjack ).ShowPlace( 0, true );

		// Four cards are prefetched but only cards[0] to cards[2] are dealt. All four are
		// returned, so DoPostTest utilizes each one.
		List<Card> cards = new List<Card>()
		{
			bj.DealerAnimator.PrefetchCard( CardValue.Ace, CardSuite.Clubs ),
			bj.DealerAnimator.PrefetchCard( CardValue.Ace, CardSuite.Clubs ),
			bj.DealerAnimator.PrefetchCard( CardValue.Ace, CardSuite.Clubs ),
			bj.DealerAnimator.PrefetchCard( CardValue.Ace, CardSuite.Clubs )
		};

		// Each PointHand completion callback starts the next Hit, and each Hit callback starts the
		// next PointHand. The card index argument goes 2, 3, 4 while the cards go 0, 1, 2, so the
		// animations play strictly in sequence.
		bj.Dealer.PointHand( new BlackjackDealerAnimator.HandDescriptor( 0, 0, new int[] { 0 } ), false, false, () =>
		{
			bj.Dealer.Hit( new BlackjackDealerAnimator.HandDescriptor( 0, 0, new int[] { 0 } ), 2, cards[0], false, false, () =>
			{
				bj.Dealer.PointHand( new BlackjackDealerAnimator.HandDescriptor( 0, 0, new int[] { 0 } ), false, false, () =>
				{
					bj.Dealer.Hit( new BlackjackDealerAnimator.HandDescriptor( 0, 0, new int[] { 0 } ), 3, cards[1], false, false, () =>
					{
						bj.Dealer.PointHand( new BlackjackDealerAnimator.HandDescriptor( 0, 0, new int[] { 0 } ), false, false, () =>
						{
							bj.Dealer.Hit( new BlackjackDealerAnimator.HandDescriptor( 0, 0, new int[] { 0 } ), 4, cards[2], false, false, () => { } );
						} );
					} );

				} );

			} );

		} );

		return cards;
	}

	protected override void MiddleTestActions( SceneTable _SceneTable )
	{
		Blackjack bj = _SceneTable as Blackjack;
		bj.GUICamera.Spectate();
	}

	protected override void DoPostTest( SceneTable _SceneTable, object _Data )
	{
		Blackjack bj = _SceneTable as Blackjack;
		List<Card> cards = _Data as List<Card>;

		// The 'as' cast yields null for data that is not a List<Card>, and then only the animator
		// reset runs.
		if( cards != null )
		{
			foreach( var iCard in cards )
			{
				iCard.Utilize();
			}
		}

		bj.DealerAnimator.HardReset();
	}
	#endregion
}
