/*
 * Groups the personal offer, marathon bonus and purchase bonus entries into one news feed
 * category, enabled while any of them is. When exactly one entry is enabled, CreateView draws it
 * as a single framed banner inside the group and returns null. Otherwise the base builds a grouped
 * event list. RefreshView relies on that split, and the badge count adds marathon progress to the
 * base count.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace NewsFeed
{
    public class SpecialOffersCategory : NewsFeedCategory
    {
        List<SpecialOfferNewsFeedItemWrapper> m_Items;
        List<SpecialOfferNewsFeedItemWrapper> Items
        {
            get
            {
                // The three wrappers are created on first access and reused afterwards. Their
                // order here is the order in which GetItems returns the enabled ones.
                return m_Items ?? (m_Items = new List<SpecialOfferNewsFeedItemWrapper>()
                {
                    new PersonalOfferNewsFeedItemWrapper(),
                    new MarathonBonusNewsFeedItemWrapper(),
                    new PurchaseBonusNewsFeedItemWrapper(),
                });
            }
        }
        public override ServerEventType Type { get { return ServerEventType.SpecialOffers; } }

        public override UIStyle CategoryIcon { get { return UIRender.GetStyle("news_feed_category_icon_event"); } }
        public override string CategoryTitle { get { return Language.Get("NEWS_FEED_SPECIAL_OFFER_CATEGORY"); } }

        public override bool IsEnabled()
        {
            return Items.Any(_Item => _Item.IsEnabled());
        }

        public override int GetBadgeCountForCategory()
        {
            int marathonBonusBadge = 0;
            if (PaymentManager.Instance != null)
            {
                if (PaymentManager.Instance.MarathonBonus != null && PaymentManager.Instance.MarathonBonus.IsEnabled)
                {
                    // Counts bought days from the start of the marathon, stopping at the first
                    // empty or failed day. For example, the states bought, bought, failed, bought
                    // count 2. Days in any other state are passed over without counting.
                    foreach (var day in PaymentManager.Instance.MarathonBonus.Days)
                    {
                        if (day.State == MarathonBonus.DayState.EMPTY || day.State == MarathonBonus.DayState.FAILED)
                            break;

                        if (day.State == MarathonBonus.DayState.BOUGHT)
                            ++marathonBonusBadge;
                    }

                    // A marathon that has been achieved adds one more to the badge.
                    marathonBonusBadge += PaymentManager.Instance.MarathonBonus.Achieved ? 1 : 0;
                }
            }

            return base.GetBadgeCountForCategory() + marathonBonusBadge;
        }

        protected override Dictionary<int, UIGrouppedEventsList.GroupDescr> GetGroups()
        {
            UIStyle bodyStyle = UIRender.GetStyle("news_feed_offer_banner_background");
            UIStyle frameStyle = UIRender.GetStyle("news_feed_background_no_header_offers");
            // All three groups share the same body and frame styles and hide their headers; they
            // differ only in position.
            return new Dictionary<int, UIGrouppedEventsList.GroupDescr>()
            {
                {0, new UIGrouppedEventsList.GroupDescr(){
                        Position = 0, HideHeader = true,
                        BodyStyle = bodyStyle,
                        BottomBodyStyle = bodyStyle,
                        FrameStyle = frameStyle} },
                {1, new UIGrouppedEventsList.GroupDescr(){
                        Position = 1, HideHeader = true,
                        BodyStyle = bodyStyle,
                        BottomBodyStyle = bodyStyle,
                        FrameStyle = frameStyle} },
                {2, new UIGrouppedEventsList.GroupDescr(){
                        Position = 2, HideHeader = true,
                        BodyStyle = bodyStyle,
                        BottomBodyStyle = bodyStyle,
                        FrameStyle = frameStyle} },
            };
        }

        public override UIGrouppedEventsList CreateView(UINode _Group)
        {
            List<UIGrouppedEventsList.IGroupItem> items = GetItems();
            if (items.Count == 1)
            {
                // The banner is inset from the group rect by 15 on the left, 5 on the right, 9 at
                // the top and 8 at the bottom.
                var bannerRect = new RectOffset(15, 5, 9, 8).Remove(_Group.RectInLCS);
                var frame = UIRender.GetStyle("news_feed_background_no_header_offers");

                var banner = UINode.Create(_Group, "event", bannerRect);
                // The background extends the banner rect 4 units downward, then strips the frame
                // style's normal-state padding from it.
                UIImage.Create(banner, "background", frame.RemovePaddingFromRect(new RectOffset(0, 0, 0, 4).Add(banner.RectInLCS), UIStyleStateType.Normal),
                    UIRender.GetStyle("news_feed_offer_banner_background"));

                UIFrame.Create(banner, "frame", banner.RectInLCS, frame);

                var itemWrapper = items[0] as SpecialOfferNewsFeedItemWrapper;
                if (itemWrapper != null)
                    itemWrapper.CreateBannerView(banner, banner.RectInLCS);
            }
            else
                return base.CreateView(_Group);

            return null;
        }

        public override bool RefreshView(UIGrouppedEventsList _List, bool _Instant)
        {
            List<UIGrouppedEventsList.IGroupItem> items = GetItems();
            if (items.Count == 0)
                return false;

            // Returns true without refreshing when the list is null but several entries are
            // enabled, or a list exists but only one entry is enabled. These are exactly the cases
            // where the view CreateView built no longer matches the entry count.
            if ((_List.IsNULL() && items.Count != 1) || (_List.IsNotNULL() && items.Count == 1))
                return true;

            return base.RefreshView(_List, _Instant);
        }

        protected override List<UIGrouppedEventsList.IGroupItem> GetItems()
        {
            return Items.Where(_Item => _Item.IsEnabled()).OfType<UIGrouppedEventsList.IGroupItem>().ToList();
        }
    }

}
