/*
 * Feeds the achievements category of the news feed. It merges history items from the base category
 * with upcoming achievements from AchievementManager and splits them into completed, nearly and
 * collected sections. The game-tied sections are ordered by each game's place in
 * AppConfig.GAMES_ID. Init subscribes to achievement updates so the category refreshes itself.
 * CreateView and RefreshView both ask the manager for next achievements when these are missing or
 * invalid, and CreateView shows a loader until data exists. An item finds its game through its
 * achievement group; items with no group sort last under a common heading.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NewsFeed
{
    public class AchievementCategory : NewsFeedCategory
    {
		/// <summary>
		/// Keeps Init from attaching InvokeCategoryUpdate more than once.
		/// </summary>
		private bool m_Inited;
		
        public override ServerEventType Type { get { return ServerEventType.Achievements; } }

        public override UIStyle CategoryIcon { get { return UIRender.GetStyle("news_feed_category_icon_achievements"); } }

        public override string CategoryTitle { get { return Language.Get("PROFILE_ACHIEVEMENTS"); } }

		public override void Init()
		{
			if(m_Inited == false)
			{
				AchievementManager.Instance.OnAchievementsUpdate += InvokeCategoryUpdate;
				m_Inited = true;
			}
		}
		
        public override UIGrouppedEventsList CreateView(UINode _Group)
        {
            // The request is only sent, not awaited, so the check below still sees the old state.
            if (AchievementManager.Instance.NextAchievementValid == false || AchievementManager.Instance.NextAchievements == null)
            {
                AchievementManager.Instance.RequestNextAchievements();
            }
            // While nothing is loaded, or the merged list is empty, a loader fills the group and
            // null is returned instead of a list.
            if (AchievementManager.Instance.NextAchievements == null || GetItems().Any() == false)
            {
                UILoader.Create(_Group, "loader", _Group.RectInLCS);
                return null;
            }
            return(base.CreateView(_Group));
        }

        public override bool IsEnabled()
        {
            return(true);
        }

        public override bool RefreshView(UIGrouppedEventsList _List, bool _Instant)
        {
            // With no list built yet but next achievements now loaded, true is returned without
            // going through the base refresh.
            if (_List.IsNULL() == true && AchievementManager.Instance.NextAchievements != null)
            {
                return(true);
            }

            if (AchievementManager.Instance.NextAchievementValid == false || AchievementManager.Instance.NextAchievements == null)
            {
                AchievementManager.Instance.RequestNextAchievements();
            }

            return(base.RefreshView(_List, _Instant));
        }

        protected override List<UIGrouppedEventsList.IGroupItem> GetItems()
        {
            List<UIGrouppedEventsList.IGroupItem> items = base.GetItems();
            if (AchievementManager.Instance.NextAchievements != null)
            {
                // IDs of achievements already in history and not deleted; upcoming achievements
                // with these IDs are skipped, so one achievement is not shown twice.
                HashSet<ulong> gotHistoryIDs = new HashSet<ulong>(items.Where(x => x is AchievementGotEventArgs && ((AchievementGotEventArgs)x).Deleted == false).Select(x => ((AchievementGotEventArgs)x).Achievement.ID));
                items.AddRange(AchievementManager.Instance.NextAchievements
                    .Where((Achievement x) => gotHistoryIDs.Contains(x.ID) == false)
                    .Select(  (Achievement _Achievement) => (UIGrouppedEventsList.IGroupItem)new AchievementWrapper(_Achievement)));
            }
            return(items);
        }

        protected override Dictionary<int, UIGrouppedEventsList.GroupDescr> GetGroups()
        {
            Dictionary<int, UIGrouppedEventsList.GroupDescr> groups = new Dictionary<int, UIGrouppedEventsList.GroupDescr>();
            groups.Add(0, new UIGrouppedEventsList.GroupDescr
            {
                Position = 0,
                Name = Language.Get("NEWS_FEED_ACHIEVEMENTS_COMPLETED"),
                ShowMoreText = Language.Get("NEWS_FEED_SHOWMORE_HISTORY"),
				SortOrder = this.SortByGameAndDateAndID,
				GetDividerBlock = this.DivideByGame,
                DefaultGroupSize = 5,
				DividerInHeader = false,
				DividerOnLeftSide = true,
                HideUnreadMessages = true
            });

			// Position, not the key, sets display order: key 2 shows second and key 1 third.
			// AchievementWrapper reports GroupId 2.
			groups.Add(2, new UIGrouppedEventsList.GroupDescr
			{
				Position = 1,
				Name = Language.Get("NEWS_FEED_ACHIEVEMENTS_NEARLY"),
				SortOrder = this.SortByGameAndID,
				GetDividerBlock = this.DivideByGame,
				DividerInHeader = false,
				DividerOnLeftSide = true
			});

			groups.Add(1, new UIGrouppedEventsList.GroupDescr
            {
                Position = 2,
                Name = Language.Get("NEWS_FEED_ACHIEVEMENTS_COLLECTED"),
                ShowMoreText = Language.Get("NEWS_FEED_SHOWMORE_HISTORY"),
                SortOrder = this.SortByDateOfLastChange,
				GetDividerBlock = this.DivideByDayOfLastChange,
				DividerInHeader = true
            });

            return(groups);
        }

        /// <summary>
        /// Within one game, achievement IDs ascend. INVALID games go after all others, and the
        /// remaining games follow their index in AppConfig.GAMES_ID; e.g. indexes 0 and 3 compare
        /// as 0 before 3. The tie-break casts both items to AchievementWrapper.
        /// </summary>
        private int SortByGameAndID(UIGrouppedEventsList.IGroupItem _Item1, UIGrouppedEventsList.IGroupItem _Item2)
        {
			GameID game1ID = this.GetGameID(_Item1);
			GameID game2ID = this.GetGameID(_Item2);

			if(game1ID == game2ID)
			{
				return (_Item1 as AchievementCategory.AchievementWrapper).Achievement.ID.CompareTo((_Item2 as AchievementCategory.AchievementWrapper).Achievement.ID);
			}
			else if(game1ID == GameID.INVALID)
			{
				return 1;
			}
			else if(game2ID == GameID.INVALID)
			{
				return - 1;
			}
			else
			{
				// A game absent from GAMES_ID gets index -1 and so sorts before every listed game.
				return AppConfig.GAMES_ID.IndexOf(game1ID).CompareTo(AppConfig.GAMES_ID.IndexOf(game2ID));
			}
		}

		private int SortByGameAndDateAndID(UIGrouppedEventsList.IGroupItem _Item1, UIGrouppedEventsList.IGroupItem _Item2)
		{
			GameID game1ID = this.GetGameID(_Item1);
			GameID game2ID = this.GetGameID(_Item2);

			if(game1ID == game2ID)
			{
				// For the same game the date comparer decides first, and achievement ID breaks a
				// tie; the cast expects AchievementGotEventArgs items.
				int result = this.SortByDateOfLastChange(_Item1, _Item2);

				if(result == 0)
				{
					return (_Item1 as AchievementGotEventArgs).Achievement.ID.CompareTo((_Item2 as AchievementGotEventArgs).Achievement.ID);
				}
				else
				{
					return result;
				}
			}
			else if(game1ID == GameID.INVALID)
			{
				return 1;
			}
			else if(game2ID == GameID.INVALID)
			{
				return - 1;
			}
			else
			{
				return AppConfig.GAMES_ID.IndexOf(game1ID).CompareTo(AppConfig.GAMES_ID.IndexOf(game2ID));
			}
		}

		/// <summary>
		/// Divider label: the common short title for INVALID, otherwise the account's title for the
		/// game.
		/// </summary>
		private string DivideByGame(UIGrouppedEventsList.IGroupItem _Item)
		{
			GameID gameID = this.GetGameID(_Item);

			if(gameID == GameID.INVALID)
			{
				return Language.Get("ACHIEVEMENTS_COMMON_TITLE_SHORT");
			}
			else
			{
				return Account.instance.GetTitleByGameID(gameID);
			}
		}

		/// <summary>
		/// Gets the group ID from the achievement inside any of the three item types. Unknown item
		/// types and unknown groups both give GameID.INVALID.
		/// </summary>
		private GameID GetGameID(UIGrouppedEventsList.IGroupItem _Item)
		{
			ulong groupID;

			if(_Item is AchievementGotEventArgs)
			{
				groupID = (_Item as AchievementGotEventArgs).Achievement.Description.GroupID;
			}
			else if (_Item is Achievement)
			{
				groupID = (_Item as Achievement).Description.GroupID;
			}
			else if (_Item is AchievementCategory.AchievementWrapper)
			{
				groupID = (_Item as AchievementCategory.AchievementWrapper).Achievement.Description.GroupID;
			}
			else
			{
				return GameID.INVALID;
			}

			AchievementGroup group = AchievementManager.Instance.GetAchievementGroup(groupID);

			if(group == null)
			{
				return GameID.INVALID;
			}
			else
			{
				return group.GID;
			}
		}

		public class AchievementWrapper : INewsFeedView
        {
			public AchievementWrapper(Achievement _Achievement)
			{
				this.Achievement = _Achievement;
			}

			public Achievement Achievement { get; private set; }
			
            /// <summary>
            /// A fixed 2 puts every wrapper under key 2, the nearly section.
            /// </summary>
            public int GroupId { get { return 2; } }
            public bool IsUnread { get { return false; } }

            public bool HasValidView(UIContentStyle _Type)
            {
                return _Type == UIContentStyle.NewsFeed && Achievement.Description != null;
            }

            public UINode CreateView(UINode _Group, Rect _SuggestedRect, UIContentStyle _Type, int _IndexInList)
            {
                // The view is 36 units taller than suggested (44 minus 8).
                return UIAchievementNewsFeedView.Create(_Group, "achievement_view", new Rect(_SuggestedRect.x, _SuggestedRect.y, _SuggestedRect.width, _SuggestedRect.height + 44f - 8f), Achievement);
            }

            /// <summary>
            /// Matches on achievement ID, including against AchievementGotEventArgs, so a wrapper
            /// and a history entry for the same achievement compare equal.
            /// </summary>
            public override bool Equals(object _Object)
            {
                if(_Object is AchievementWrapper)
                {
                    return Achievement.ID == ((AchievementWrapper)_Object).Achievement.ID;
                }
                else if(_Object is AchievementGotEventArgs)
                {
                    return Achievement.ID == ((AchievementGotEventArgs)_Object).Achievement.ID;
                }

                return false;
            }

            public override int GetHashCode()
            {
                // Hashes the same ID that Equals compares.
                return Achievement.ID.GetHashCode();
            }
        }
    }
}
