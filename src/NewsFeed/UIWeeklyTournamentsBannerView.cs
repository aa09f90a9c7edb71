/*
 * Closes the generic tournament banner view over weekly tournament info, adding no members.
 */
using UnityEngine;

namespace NewsFeed
{
    public class UIWeeklyTournamentsBannerView : UITournamentBannerView<WeeklyTournamentInfo, UIWeeklyTournamentsBannerView>
    {
    }
}
