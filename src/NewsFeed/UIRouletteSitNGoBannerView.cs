/*
 * Roulette sit-and-go banner view, adding nothing to the generic tournament banner view.
 */
using UnityEngine;

namespace NewsFeed
{
    public class UIRouletteSitNGoBannerView : UITournamentBannerView<RouletteSitNGoInfo, UIRouletteSitNGoBannerView>
    {
    }
}
