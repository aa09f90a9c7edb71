
/*
 * Defines the news-feed category for the welcome bonus, enabled only while PaymentManager exists
 * and holds a WelcomeBonus. CreateView adds a container node to the group, marks the welcome-bonus
 * event as read, renders the bonus view inside it and logs a banner statistic. It returns null on
 * every path, so the caller receives no list object.
 */
namespace NewsFeed
{
    public class WelcomeBonusCategory : NewsFeedCategory
    {
        public override ServerEventType Type
        {
            get
            {
                return ServerEventType.WelcomeBonus;
            }
        }

        public override UIStyle CategoryIcon
        {
            get
            {
                return UIRender.GetStyle("news_feed_category_icon_welcome_bonus");
            }
        }

        public override string CategoryTitle
        {
            get
            {
                return Language.Get("NEWS_FEED_WELCOME_BONUS_CATEGORY");
            }
        }

        public override bool IsEnabled()
        {
            return PaymentManager.Instance != null && PaymentManager.Instance.WelcomeBonus != null;
        }

        public override UIGrouppedEventsList CreateView(UINode _Group)
        {
            // The container is inset in the group: for a group rect at x 0 of size 300x80, the
            // node sits at (12, 1) with size 292x78. It is created before the checks below, so it
            // exists even on the early returns.
            var item = UINode.Create(_Group, "id", 
                                     new UnityEngine.Rect(_Group.RectInLCS.x + 12, 1, 
                                                          _Group.RectInLCS.width - 8, _Group.RectInLCS.height - 2), false);

            if (PaymentManager.Instance == null)
            {
                return null;
            }
            // WelcomeBonus is checked again after ReadEvent, and the view is built only if it is
            // still present.
            PaymentManager.Instance.ReadEvent(SpecialOfferType.WELCOME_BONUS);
            if (PaymentManager.Instance.WelcomeBonus == null)
            {
                return null;
            }
            UIWelcomeBonusNewsFeedView.Create(item,
                                              "welcome_bonus",
                                              item.RectInLCS,
                                              PaymentManager.Instance.WelcomeBonus);
            // The statistic is logged only after the view has been created.
            StatisticManager.LogBannerStats(BannerStatsEventType.TIME_FINISHED, "news_feed_welcome_bonus", string.Empty, "pecial_offer_welcome_bonus", -1.0, string.Empty, BannerEventState.ACTIVE, 0L);
            return null;
        }
    }
}
