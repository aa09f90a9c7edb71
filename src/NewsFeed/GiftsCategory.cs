/*
 * Presents gift events from the server history in a single group at Position 1. Items are sorted
 * by the base unread-then-date rule and split into day blocks with the divider in the header, plus
 * a history "show more" label.
 */
using System.Collections.Generic;

namespace NewsFeed
{
    public class GiftsCategory : NewsFeedCategory
    {
        public GiftsCategory()
        {
        }

        public override ServerEventType Type
        {
            get { return ServerEventType.Gifts; }
        }

        public override UIStyle CategoryIcon
        {
            get { return UIRender.GetStyle("news_feed_category_icon_gifts"); }
        }

        public override string CategoryTitle
        {
            get { return Language.Get("MESSAGES_EVENT_CATEGORY_GIFTS"); }
        }

        protected override Dictionary<int, UIGrouppedEventsList.GroupDescr> GetGroups()
        {
            return new Dictionary<int, UIGrouppedEventsList.GroupDescr>
            {
                {
                    0, new UIGrouppedEventsList.GroupDescr()
                    {
                        Position = 1,
                        Name = Language.Get("NEWS_FEED_GIFTS_HEADER"),
                        SortOrder = SortByDate,
                        GetDividerBlock = DivideByDay,
                        DividerInHeader = true,
                        ShowMoreText = Language.Get("NEWS_FEED_SHOWMORE_HISTORY")
                    }
                }
            };
        }
    }
}
