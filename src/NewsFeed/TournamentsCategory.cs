/*
 * Builds the tournaments category of the news feed. Its item list is the base events, with older
 * duplicate weekly and boost invites removed, plus up to five banner items whose state is not
 * NONE. GetGroups describes each group's style and default order, then UpdateGroupPositions
 * refreshes every banner's state and ranks the five banner groups by their tournaments, rewriting
 * positions 0 to 4. RefreshView repeats that ranking on each refresh, so banner order follows
 * tournament changes. Init has to run before GetGroups or RefreshView, because
 * UpdateGroupPositions uses the banner fields without null checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NewsFeed
{
    public class TournamentsCategory : NewsFeedCategory
    {
        /// <summary>
        /// The banner fields stay null until Init runs, which is why IsEnabled, GetItems and
        /// CreateView test each one before use.
        /// </summary>
        WeeklyTournamentsBannerItem m_WeeklyBanner;
        BoostTournamentsBannerItem m_BoostBanner;
        PartyBannerItem m_PartyBanner;
        MTTTournamentsBannerItem m_MTTBanner;
        RouletteSitNGoBannerItem m_RouletteSitNGoBanner;

        /// <summary>
        /// Keeps repeated Init calls from replacing banner objects that views may already hold.
        /// </summary>
        bool m_Initialized;

        #region ICategory implementation

        public override ServerEventType Type { get { return ServerEventType.Tournaments; } }

        public override UIStyle CategoryIcon { get { return UIRender.GetStyle("news_feed_category_icon_tournaments"); } }
        public override string CategoryTitle { get { return Language.Get("MAIN_TOURNAMENTS"); } }

        /// <summary>
        /// The category is shown if the base has content or any banner is in a state other than
        /// NONE. For example, it is enabled with no events at all as long as an MTT is upcoming.
        /// </summary>
        public override bool IsEnabled()
        {
            return base.IsEnabled() ||
                   (null != m_WeeklyBanner && m_WeeklyBanner.State != TournamentBannerState.NONE) ||
                   (null != m_PartyBanner && m_PartyBanner.State != TournamentBannerState.NONE) ||
                   (null != m_BoostBanner && m_BoostBanner.State != TournamentBannerState.NONE) ||
                   (null != m_MTTBanner && m_MTTBanner.State != TournamentBannerState.NONE) ||
                   (null != m_RouletteSitNGoBanner && m_RouletteSitNGoBanner.State != TournamentBannerState.NONE);
        }

        protected override Dictionary<int,UIGrouppedEventsList.GroupDescr> GetGroups()
        {
            // Banner groups take positions 0 to 4 and hide their header, so only their styles
            // frame them. The list groups keep fixed positions 5 to 12 below the banners. The
            // banner positions written here are only defaults.
            Dictionary<int, UIGrouppedEventsList.GroupDescr> l_Groups = new Dictionary<int, UIGrouppedEventsList.GroupDescr>
            {
                { (int) GroupId.WeeklyBanner, new UIGrouppedEventsList.GroupDescr
                    {
                        Position = 0,
                        HideHeader = true,
                        BodyStyle = UIRender.GetStyle("news_feed_weekly_tournament_banner_background"),
                        BottomBodyStyle = UIRender.GetStyle("news_feed_weekly_tournament_banner_background"),
                        FrameStyle = UIRender.GetStyle("news_feed_background_no_header_body_tournament"),
                    }
                },
                { (int) GroupId.BoostBanner, new UIGrouppedEventsList.GroupDescr
                    {
                        Position = 1,
                        HideHeader = true,
                        BodyStyle = UIRender.GetStyle("news_feed_boost_banner_background"),
                        BottomBodyStyle = UIRender.GetStyle("news_feed_boost_banner_background"),
                        FrameStyle = UIRender.GetStyle("news_feed_background_no_header_body_boost"),
                    }
                },
                { (int) GroupId.PartyBanner, new UIGrouppedEventsList.GroupDescr
                    {
                        Position = 2,
                        HideHeader = true,
                        BodyStyle = UIRender.GetStyle("news_feed_party_banner_background"),
                        BottomBodyStyle = UIRender.GetStyle("news_feed_party_banner_background"),
                        FrameStyle = UIRender.GetStyle("news_feed_background_no_header_body_blue"),
                    }
                },
                { (int) GroupId.RouletteSitNGoBanner, new UIGrouppedEventsList.GroupDescr
                    {
                        Position = 3,
                        HideHeader = true,
                        BodyStyle = UIRender.GetStyle("news_feed_roulette_sitngo_banner_background"),
                        BottomBodyStyle = UIRender.GetStyle("news_feed_roulette_sitngo_banner_background"),
                        FrameStyle = UIRender.GetStyle("news_feed_background_no_header_body_roulette_sitngo"),
                    }
                },
                { (int) GroupId.MTTBanner, new UIGrouppedEventsList.GroupDescr
                    {
                        Position = 4,
                        HideHeader = true,
                        BodyStyle = UIRender.GetStyle("news_feed_mtt_banner_background"),
                        BottomBodyStyle = UIRender.GetStyle("news_feed_mtt_banner_background"),
                        FrameStyle = UIRender.GetStyle("news_feed_background_no_header_body_mtt"),
                    }
                },
                { (int) GroupId.WeeklyStatistics, new UIGrouppedEventsList.GroupDescr
                    {
                        Position = 5,
                        Name = Language.Get("TOURNAMENTS_WEEKLY_TITLE"),
                        ShowMoreText = Language.Get("NEWS_FEED_SHOWMORE_HISTORY"),
                        SortOrder = SortByDate,
                    }
                },
                { (int) GroupId.WeeklyHistory, new UIGrouppedEventsList.GroupDescr
                    {
                        Position = 6,
                        Name = Language.Get("TOURNAMENTS_WEEKLY_TITLE"),
                        ShowMoreText = Language.Get("NEWS_FEED_SHOWMORE_HISTORY"),
                        SortOrder = SortByDate,
                        CreateHeaderAdditionalView = CreateLastEventDateHeader,
                        RefreshHeaderView = RefreshEventDateHeader
                    }
                },
                { (int) GroupId.Invites, new UIGrouppedEventsList.GroupDescr
                    {
                        Position = 7,
                        Name = Language.Get("NEWS_FEED_TOURNAMENTS_INVITES_TITLE"),
                        SortOrder = SortByDate,
                        GetDividerBlock = DivideByDay,
                        DividerInHeader = true,
                        RefreshShowMoreView = RefreshInvitesShowMore,
                    }
                },
                { (int) GroupId.SitNGoHistory, new UIGrouppedEventsList.GroupDescr
                    {
                        Position = 8,
                        Name = Language.Get("TOURNAMENTS_SITNGO_CAPTION"),
                        ShowMoreText = Language.Get("NEWS_FEED_SHOWMORE_HISTORY"),
                        SortOrder = SortByDate,
                        GetDividerBlock = DivideByDay,
                        DividerInHeader = true,
                    }
                },
                { (int) GroupId.TournamentHistory, new UIGrouppedEventsList.GroupDescr
                    {
                        Position = 9,
                        Name = Language.Get("TOURNAMENTS_SHOOT_CAPTION"),
                        ShowMoreText = Language.Get("NEWS_FEED_SHOWMORE_HISTORY"),
                        SortOrder = SortByDate,
                        GetDividerBlock = DivideByDay,
                        DividerInHeader = true,
                    }
                },
                { (int) GroupId.BoostHistory, new UIGrouppedEventsList.GroupDescr
                    {
                        Position = 10,
                        Name = Language.Get("TOURNAMENTS_BOOST_CAPTION"),
                        ShowMoreText = Language.Get("NEWS_FEED_SHOWMORE_HISTORY"),
                        SortOrder = SortByDate,
                        GetDividerBlock = DivideByDay,
                        DividerInHeader = true,
                    }
                },
                { (int) GroupId.RouletteSitNGoHistory, new UIGrouppedEventsList.GroupDescr
                    {
                        Position = 11,
                        Name = Language.Get("ROULETTE_SITNGO_TITLE"),
                        ShowMoreText = Language.Get("NEWS_FEED_SHOWMORE_HISTORY"),
                        SortOrder = SortByDate,
                        GetDividerBlock = DivideByDay,
                        DividerInHeader = true,
                    }
                },
                { (int) GroupId.MTTHistory, new UIGrouppedEventsList.GroupDescr
                    {
                        Position = 12,
                        Name = Language.Get("TOURNAMENTS_MTT_TITLE"),
                        ShowMoreText = Language.Get("NEWS_FEED_SHOWMORE_HISTORY"),
                        SortOrder = SortByDate,
                        GetDividerBlock = DivideByDay,
                        DividerInHeader = true,
                    }
                },
            };

            // Rewrites the five banner positions by current tournament ranking before the
            // dictionary is returned, so a freshly built list already shows the ranked order.
            UpdateGroupPositions( l_Groups );

            return l_Groups;
        }

        public override void Init()
        {
            // The base Init runs on every call, but the banners below are created only once.
            base.Init();

            if (m_Initialized)
            {
                return;
            }

            // Constructing the banners needs TournamentManager.Instance; the MTT banner, for
            // example, reads its MTT schedule in its constructor.
            m_WeeklyBanner = new WeeklyTournamentsBannerItem();
            m_PartyBanner = new PartyBannerItem();
            m_BoostBanner = new BoostTournamentsBannerItem();
            m_MTTBanner = new MTTTournamentsBannerItem();
            m_RouletteSitNGoBanner = new RouletteSitNGoBannerItem();


            m_Initialized = true;
        }

        /// <summary>
        /// Each banner reports its own GroupId (the MTT one returns GroupId.MTTBanner), which
        /// matches it to a descriptor from GetGroups. Banners in state NONE are left out, so their
        /// groups get no items.
        /// </summary>
        protected override List<UIGrouppedEventsList.IGroupItem> GetItems ()
        {
            // FilterItems edits the base list in place and hands the same list back, and the
            // banners are then appended to it.
            List<UIGrouppedEventsList.IGroupItem> l_Items = FilterItems( base.GetItems() );

            if (null != m_WeeklyBanner && m_WeeklyBanner.State != TournamentBannerState.NONE)
            {
                l_Items.Add(m_WeeklyBanner);
            }

            if (null != m_PartyBanner && m_PartyBanner.State != TournamentBannerState.NONE)
            {
                l_Items.Add(m_PartyBanner);
            }

            if (null != m_BoostBanner && m_BoostBanner.State != TournamentBannerState.NONE)
            {
                l_Items.Add(m_BoostBanner);
            }

            if (null != m_MTTBanner && m_MTTBanner.State != TournamentBannerState.NONE)
            {
                l_Items.Add(m_MTTBanner);
            }

            if (null != m_RouletteSitNGoBanner && m_RouletteSitNGoBanner.State != TournamentBannerState.NONE)
            {
                l_Items.Add(m_RouletteSitNGoBanner);
            }

            return l_Items;
        }

        /// <summary>
        /// Only weekly and boost invites are deduplicated; every other item type passes through
        /// untouched.
        /// </summary>
        List<UIGrouppedEventsList.IGroupItem> FilterItems(List<UIGrouppedEventsList.IGroupItem> _List)
        {
            RemoveDuplications<WeeklyTournamentInviteEventArgs, WeeklyTournamentInfo>(_List);
            RemoveDuplications<BoostTournamentInviteEventArgs, BoostTournamentInfo>(_List);

            return _List;
        }

        /// <summary>
        /// Keeps only the newest invite of type E from each player. Items are sorted by Date
        /// descending, grouped by PlayerInfo.ID, and all but the first of each group are removed.
        /// Example: invites from player 7 dated Mon, Tue and Wed leave only Wed. OrderByDescending
        /// is stable, so with equal dates the one earlier in the list survives.
        /// </summary>
        static void RemoveDuplications<E, T>(List<UIGrouppedEventsList.IGroupItem> _List) where E : TournamentInviteEventArgs<T> where T : TournamentInfo
        {
            // ToList materializes the items to remove before the loop changes _List, so the query
            // is never enumerated over a list being modified.
            List<E> l_Items = _List.OfType<E>().OrderByDescending(_Args => _Args.Date)
                .GroupBy(_Args => _Args.PlayerInfo.ID)
                .SelectMany(_Group => _Group.Skip(1))
                .ToList();

            foreach (E l_Item in l_Items)
            {
                _List.Remove(l_Item);
            }
        }

        public override bool RefreshView(UIGrouppedEventsList _List, bool _Instant)
        {
            // Reports no refresh when the target list is null by its IsNULL check.
            if (_List.IsNULL())
            {
                return false;
            }
            // Positions are updated on the live group descriptors before the base refresh, so the
            // refresh lays out banners in their new order.
            UpdateGroupPositions( _List.Groups );
            InvokeCategoryUpdate();
            return base.RefreshView(_List, _Instant);
        }

        public override UIGrouppedEventsList CreateView(UINode _Group)
        {
            // Logs the tournament of each of the five banners, or null where a banner is not
            // created, every time the view is built.
            StatisticManager.LogNewsFeedTournamentsSelected
            (
                null != m_WeeklyBanner ? m_WeeklyBanner.Tournament : null,
                null != m_PartyBanner ? m_PartyBanner.Tournament : null,
                null != m_BoostBanner ? m_BoostBanner.Tournament : null,
                null != m_MTTBanner ? m_MTTBanner.Tournament : null,
                null != m_RouletteSitNGoBanner ? m_RouletteSitNGoBanner.Tournament : null
                );

            return base.CreateView(_Group);
        }

        /// <summary>
        /// Ranks the five banner groups. Each banner first updates its state so the comparer sees
        /// current tournament info. Sorted index 0 becomes position 0, and so on up to 4. List.Sort
        /// is not stable, so banners the comparer ranks equal have no guaranteed relative order.
        /// </summary>
        void UpdateGroupPositions( Dictionary<int, UIGrouppedEventsList.GroupDescr> _Groups )
        {
            m_WeeklyBanner.UpdateCurrentState();
            m_PartyBanner.UpdateCurrentState();
            m_BoostBanner.UpdateCurrentState();
            m_MTTBanner.UpdateCurrentState();
            m_RouletteSitNGoBanner.UpdateCurrentState();

            List<ITournamentsBannerItem> l_Banners = new List<ITournamentsBannerItem>
            {
                m_WeeklyBanner,
                m_PartyBanner,
                m_BoostBanner,
                m_MTTBanner,
                m_RouletteSitNGoBanner
            };

            l_Banners.Sort( new GroupComparer() );

            for ( int l_Index = 0; l_Index < l_Banners.Count; ++l_Index )
            {
                UIGrouppedEventsList.GroupDescr l_Descr;
                // TryGetValue leaves l_Descr null when the dictionary lacks that banner's group
                // id. SetGroupPosition then skips it, but the index is still used up.
                _Groups.TryGetValue(l_Banners[l_Index].GroupId, out l_Descr);

                SetGroupPosition( l_Index, l_Descr );
            }
        }

        void SetGroupPosition( int _Position, UIGrouppedEventsList.GroupDescr _Group )
        {
            // A missing descriptor is skipped silently rather than added.
            if (null != _Group)
            {
                _Group.Position = _Position;
            }
        }

        void RefreshInvitesShowMore(UINode _ContentView, List<UIGrouppedEventsList.IGroupItem> _HiddenItems)
        {
            // Reuses the base show-more helper with the tournament-invites text key.
            RefreshPlayersShowMore(_ContentView, _HiddenItems, "NEWS_FEED_TOURNAMENTS_INVITES_SHOWMORE");
        }

        /// <summary>
        /// Orders banners by the tournaments they show, delegating to TournamentManager's comparer
        /// on each banner's Info. A null banner on either side compares equal to anything.
        /// </summary>
        sealed class GroupComparer : IComparer<ITournamentsBannerItem>
        {
            /// <summary>
            /// One comparer instance is reused for every comparison made during a sort.
            /// </summary>
            readonly TournamentManager.TournamentsComparer m_Comparer = new TournamentManager.TournamentsComparer();

            public int Compare(ITournamentsBannerItem _Item0, ITournamentsBannerItem _Item1)
            {
                if (null == _Item0 || null == _Item1)
                {
                    return 0;
                }

                return m_Comparer.Compare( _Item0.Info, _Item1.Info );
            }
        }

        #endregion
    }
}
