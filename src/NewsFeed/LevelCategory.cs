/*
 * Lists level events from the server history in one group using the base unread-then-newest
 * ordering. The header carries a time-ago label, and the group has a history "show more" text.
 */
using System.Collections.Generic;

namespace NewsFeed
{
    public class LevelCategory : NewsFeedCategory
    {
        public LevelCategory()
        {
        }

        public override ServerEventType Type
        {
            get { return ServerEventType.Level; }
        }

        public override UIStyle CategoryIcon
        {
            get { return UIRender.GetStyle("news_feed_category_icon_level"); }
        }

        public override string CategoryTitle
        {
            get { return Language.Get("NEWS_FEED_LEVEL_HEADER"); }
        }

        protected override Dictionary<int, UIGrouppedEventsList.GroupDescr> GetGroups()
        {
            return
                new Dictionary<int, UIGrouppedEventsList.GroupDescr>
                    {
                        {
                            0, new UIGrouppedEventsList.GroupDescr()
                                   {
                                       Position = 1,
                                       Name = Language.Get("NEWS_FEED_LEVEL_HEADER"),
                                       SortOrder = SortByDate,
                                       ShowMoreText = Language.Get("NEWS_FEED_SHOWMORE_HISTORY"),
                                       CreateHeaderAdditionalView = CreateLastEventDateHeader,
                                       RefreshHeaderView = RefreshEventDateHeader
                                   }
                        }
                    };
        }
    }
}
