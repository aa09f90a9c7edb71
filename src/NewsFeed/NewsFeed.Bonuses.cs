/*
 * Configures the bonuses category of the news feed by returning its three list sections. Item
 * loading and views come from NewsFeedCategory. Key 0 is a headerless top section. Keys 1 and 2
 * are dated sections, each sorted by date, divided by day with the divider in the header, and
 * given a show-more link.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NewsFeed
{
    public class BonusesCategory : NewsFeedCategory
    {
        public override ServerEventType Type { get { return ServerEventType.Bonuses; } }

        public override UIStyle CategoryIcon { get { return UIRender.GetStyle("news_feed_category_icon_bonuses"); } }

        public override string CategoryTitle { get { return Language.Get("NEWS_FEED_BONUSES"); } }

        protected override Dictionary<int, UIGrouppedEventsList.GroupDescr> GetGroups()
        {
            Dictionary<int, UIGrouppedEventsList.GroupDescr> groups = new Dictionary<int, UIGrouppedEventsList.GroupDescr>();

            // Shown first with no header; no SortOrder or divider is set for this section.
            groups.Add(0, new UIGrouppedEventsList.GroupDescr
            {
                Position = 0,
                HideHeader = true
            });

            groups.Add(1, new UIGrouppedEventsList.GroupDescr
            {
                Position = 1,
                Name = Language.Get("NEWS_FEED_BONUSES"),
                SortOrder = this.SortByDate,
                GetDividerBlock = this.DivideByDay,
                DividerInHeader = true,
                ShowMoreText = Language.Get("NEWS_FEED_SHOWMORE_HISTORY")
            });

            groups.Add(2, new UIGrouppedEventsList.GroupDescr
            {
                Position = 2,
                Name = Language.Get("COLLECTION_REWARD"),
                SortOrder = this.SortByDate,
                GetDividerBlock = this.DivideByDay,
                DividerInHeader = true,
                ShowMoreText = Language.Get("NEWS_FEED_SHOWMORE_HISTORY")
            });

            return(groups);
        }
    }
}
