/*
 * Lists tournament banner states; NONE is zero, so it is the default value.
 */
namespace NewsFeed
{
    public enum TournamentBannerState
    {
        NONE,
        ACTIVE,
        FINISHED,
        NEXT
    }
}
