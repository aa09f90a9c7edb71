namespace NewsFeed
{
    /// <summary>
    /// The groups of the tournaments category; each value is the GroupId its items return (the
    /// tournament results by desk type, the weekly events, the friends' invites, the banners).
    /// </summary>
    public enum GroupId
    {
        WeeklyBanner = 0,
        WeeklyHistory = 2,
        WeeklyStatistics = 3,
        Invites = 4,
        SitNGoHistory = 5,
        TournamentHistory = 6,
        BoostHistory = 7,
        RouletteSitNGoHistory = 8,
        BoostBanner = 9,
        PartyBanner = 10,
        RouletteSitNGoBanner = 11,
        MTTBanner = 12,
        MTTHistory = 13
    }
}
