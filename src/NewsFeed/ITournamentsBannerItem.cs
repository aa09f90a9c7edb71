/*
 * Declares a grouped news feed item that exposes a tournament's info and its banner state.
 */
using NewsFeed;
using UnityEngine;

namespace NewsFeed
{
    public interface ITournamentsBannerItem : INewsFeedView, UIGrouppedEventsList.IGroupItem
    {
        TournamentBannerState State { get; }

        TournamentInfo Info { get; }
    }
}
