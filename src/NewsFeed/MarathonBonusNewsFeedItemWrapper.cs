/*
 * Adapts the marathon bonus from PaymentManager into a special-offer news-feed item in group 0.
 * Each property reads PaymentManager.Instance.MarathonBonus afresh and falls back when the manager
 * or the bonus is missing, so the item reflects the bonus at the moment it is read. The button
 * opens the marathon dialog and logs the click.
 */
using System;
using UnityEngine;

namespace NewsFeed
{

    public class MarathonBonusNewsFeedItemWrapper : SpecialOfferNewsFeedItemWrapper
    {
        protected override int SubType
        {
            get
            {
                // The sub type is the number of bonus days, or -1 when there is no bonus.
                return PaymentManager.Instance != null && PaymentManager.Instance.MarathonBonus != null ? PaymentManager.Instance.MarathonBonus.Days.Count : -1;
            }
        }

        protected override string TitleText
        {
            get
            {
                int _days = PaymentManager.Instance != null && PaymentManager.Instance.MarathonBonus != null ? PaymentManager.Instance.MarathonBonus.Days.Count : 0;
                // The key carries the day count, so 3 days gives NEWS_FEED_MARATHON_BONUS_TITLE_3,
                // and a missing bonus gives a suffix of 0. The generic title is passed in as well.
                return Language.Get("NEWS_FEED_MARATHON_BONUS_TITLE_" + _days, true, Language.Get("NEWS_FEED_MARATHON_BONUS_TITLE")).ToUpperInvariant();
            }
        }

        protected override string TimerText
        {
            get { return Language.Get("NEWS_FEED_MARATHON_BONUS_TIMER_TITLE").ToUpperInvariant(); }
        }

        protected override System.Func<System.TimeSpan> TimerValue
        {
            get
            {
                // Returning a delegate lets the timer re-read the remaining time on every call; it
                // gives zero when there is no bonus.
                return () =>
                       {
                           if (PaymentManager.Instance != null && PaymentManager.Instance.MarathonBonus != null)
                           {
                               return PaymentManager.Instance.MarathonBonus.Timeout;
                           }
                           return TimeSpan.Zero;
                       };
            }
        }

        protected override string ButtonText
        {
            get { return Language.Get("DAILY_QUESTS_DIALOG_BUTTON_JUMP").ToUpperInvariant(); }
        }

        public override int GroupId
        {
            get { return 0; }
        }

        protected override SpecialOfferType OfferType
        {
            get { return SpecialOfferType.MARATHON; }
        }

        protected override System.Action ButtonAction
        {
            get
            {
                return () =>
                       {
                           UIDialogMarathonSpecial.Instantiate();
                           StatisticManager.LogUIButtonClick("marathon_bonus_newsfeed");
                       };
            }
        }

        public override bool IsEnabled()
        {
            // Enabled only when the manager and the bonus exist and the bonus reports IsEnabled.
            return PaymentManager.Instance != null && PaymentManager.Instance.MarathonBonus != null && PaymentManager.Instance.MarathonBonus.IsEnabled;
        }
    }
}
