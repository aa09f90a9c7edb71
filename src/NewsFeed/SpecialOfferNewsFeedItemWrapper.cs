/*
 * Base for special-offer entries in the news feed. Subclasses supply the offer type and override
 * the title, timer, button and action properties, and CreateBannerView lays out an icon, caption,
 * countdown and button from them. The icon sits in the left half and the text column in the right
 * half, and both icon and button shrink on screens narrower than 1062 units. Building a banner
 * also marks the offer's event as read with the payment manager and logs banner statistics. Their
 * ID, name and finish time are chosen by offer type.
 */
using System;
using UnityEngine;

namespace NewsFeed
{
    public abstract class SpecialOfferNewsFeedItemWrapper : INewsFeedView, UIGrouppedEventsList.IGroupItem
    {
        protected abstract SpecialOfferType OfferType { get; }

        UIStyle IconStyle
        {
            get
            {
                return PaymentManager.Instance != null ? PaymentManager.Instance.GetIcon(OfferType, SubType) : UIStyle.none;
            }
        }

        protected virtual string TitleText { get { return null; } }
        protected virtual string TimerText { get { return null; } }
        /// <summary>
        /// The default countdown is a fixed twelve minutes. Subclasses such as the purchase bonus
        /// return a lambda that reads the live remaining time.
        /// </summary>
        protected virtual Func<TimeSpan> TimerValue { get { return () => { return TimeSpan.FromMinutes(12); }; } }
        protected virtual string ButtonText { get { return null; } }
        protected virtual Action ButtonAction { get { return null; } }
        protected virtual int SubType { get { return -1; } }

        #region INewsFeedView
        public virtual int GroupId { get { return -1; } }

        public bool IsUnread { get { return false; } }

        public bool HasValidView(UIContentStyle _Type)
        {
            return _Type == UIContentStyle.NewsFeed;
        }

        public UINode CreateView(UINode _Group, Rect _SuggestedRect, UIContentStyle _Type, int _IndexInList)
        {
            Rect nodeRect = _SuggestedRect;
            // The suggested height is replaced by a fixed 320, whatever the list proposed, and the
            // style argument is not checked here.
            nodeRect.height = 320f;
            return CreateBannerView(_Group, nodeRect);
        }
        #endregion

        public virtual bool IsEnabled() { return true; }

        public UINode CreateBannerView(UINode _Group, Rect _SuggestedRect)
        {
            const float factor = 272f;
            // On screens narrower than 1062, both icon and button lose 32 units: a 296 icon
            // becomes 264 and a 272 button becomes 240.
            float addFactor = UICamera.width < 1062f ? 32f : 0f;
            float buttonFactor = factor - addFactor;

            // The outer node is 6 units taller than the content area, which keeps the suggested
            // height.
            UINode banner = UINode.Create(_Group, "banner", new Rect(_SuggestedRect.x, _SuggestedRect.y, _SuggestedRect.width, _SuggestedRect.height + 6f));

            Rect contentRect = banner.RectInLCS;
            contentRect.height = _SuggestedRect.height;

            float iconSize = 296f - addFactor;

            // The highlight is 100 wider than the icon and centred on it horizontally. The icon
            // itself is centred in the left half: with content width 800 and icon 296, its x is
            // 0.5*(400-296)=52.
            UIImage.Create(banner, "icon_highlight", new Rect(0.5f * (0.5f * contentRect.width - iconSize) - 50, 0.5f * (contentRect.height + iconSize) - 153, iconSize + 100, 170f),
                UIRender.GetStyle("news_feed_offer_banner_highlight"));

            UIImage.Create(banner, "icon", new Rect(0.5f * (0.5f * contentRect.width - iconSize), 0.5f * (contentRect.height - iconSize), iconSize, iconSize),
                IconStyle);
            // From here on, the content rect covers only the right half. It stacks the caption,
            // timer and button in bands of 35%, 35% and 30% of the height.
            contentRect.xMin = 0.5f * contentRect.width;

            UIText.Create(banner, "label_caption", new Rect(contentRect.x, contentRect.y, contentRect.width, 0.35f * contentRect.height),
                TitleText, UIRender.GetStyle("news_feed_banner_offers"));

            // The timer block, 83 units high, is centred vertically within the middle 35% band.
            UINode timerNode = UINode.Create(banner, "timer_node", new Rect(contentRect.x, 0.35f * contentRect.height + 0.5f * (0.35f * contentRect.height - 83f), contentRect.width, 83f));

            UIText.Create(timerNode, "label_timer_descr", new Rect(0f, 0f, contentRect.width, 22f), TimerText, UIRender.GetStyle("news_feed_special_offees_timer_text"));

            UIClock.Create(timerNode, "timer", new Rect(10f, 27f, contentRect.width - 20f, 56f), new UISize(28f, 56f),
                TimerValue,
                UIRender.GetStyle("collection_days_expired_label"),
                null,
                UIRender.GetStyle("timer_dots"),
                UIRender.GetStyle("timer_digits"),
                UIClock.THREE_DAYS_TIMER);

            // The button is centred horizontally on the right half and vertically within the
            // bottom 30% band.
            UIButton.Create(banner, "button", new Rect(contentRect.center.x - 0.5f * buttonFactor,
                0.7f * contentRect.height + 0.5f * (0.3f * contentRect.height - 50f), buttonFactor, 50f),
                ButtonText, UIRender.GetStyle("tournaments_window_button_play"), ButtonAction);

            if (PaymentManager.Instance != null)
                PaymentManager.Instance.ReadEvent(OfferType);

            LogBannerStats();

            return banner;
        }

        void LogBannerStats()
        {
            StatisticManager.LogBannerStats(BannerStatsEventType.TIME_FINISHED, "news_feed_special_offers", GetBannerID(), GetBannerName(),
                   -1, string.Empty, BannerEventState.ACTIVE, Utility.ConvertToUnixMilliTimeStamp(GetBannerFinishTime()));
        }

        /// <summary>
        /// Personal offers have no ID here and fall through to an empty string.
        /// </summary>
        string GetBannerID()
        {
            if (PaymentManager.Instance != null)
            {
                switch (OfferType)
                {
                    case SpecialOfferType.MARATHON:
                        return PaymentManager.Instance.MarathonBonus != null ? PaymentManager.Instance.MarathonBonus.ID.ToString() : string.Empty;
                    case SpecialOfferType.PURCHASE_BONUS:
                        return PaymentManager.Instance.PurchaseBonus != null ? PaymentManager.Instance.PurchaseBonus.ID.ToString() : string.Empty;
                }
            }

            return string.Empty;
        }

        string GetBannerName()
        {
            if (PaymentManager.Instance != null)
            {
                switch (OfferType)
                {
                    case SpecialOfferType.MARATHON:
                        return "special_offer_marathon";
                    case SpecialOfferType.PERSONAL_OFFER:
                        return "special_offer_special_packs";
                    case SpecialOfferType.PURCHASE_BONUS:
                        return "special_offer_purchase_bonus";
                }
            }

            return string.Empty;
        }

        DateTime GetBannerFinishTime()
        {
            if (PaymentManager.Instance != null)
            {
                switch (OfferType)
                {
                    case SpecialOfferType.PERSONAL_OFFER:
                        return PaymentManager.Instance.PersonalOffer.FinishTime;
                    case SpecialOfferType.MARATHON:
                        return PaymentManager.Instance.MarathonBonus.FinishTime;
                    case SpecialOfferType.PURCHASE_BONUS:
                        return PaymentManager.Instance.PurchaseBonus.FinishTime;
                }
            }

            return System.DateTime.Now;
        }
    }
}
