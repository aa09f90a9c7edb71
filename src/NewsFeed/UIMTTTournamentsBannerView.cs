/*
 * Closes the generic tournament banner view over MTT tournament info, adding no members.
 */
using UnityEngine;

namespace NewsFeed
{
    public class UIMTTTournamentsBannerView : UITournamentBannerView<MTTTournamentInfo, UIMTTTournamentsBannerView>
    {
    }
}
