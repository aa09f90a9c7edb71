/*
 * Adapts the personal offer from PaymentManager into a special-offer news-feed item in group 2.
 * Title, timer and enablement read PaymentManager.Instance.PersonalOffer each time they are
 * accessed, and fall back when it is missing. The button loads store data before it opens the
 * offer dialog.
 */
using System;
using UnityEngine;

namespace NewsFeed
{
    public class PersonalOfferNewsFeedItemWrapper : SpecialOfferNewsFeedItemWrapper
    {
        protected override string TitleText
        {
            get { return Language.Get("NEWS_FEED_PERSONAL_OFFER_TITLE").ToUpperInvariant(); }
        }

        protected override string TimerText
        {
            get { return Language.Get("TOURNAMENTS_WEEKLY_TIME_REMAINS").ToUpperInvariant(); }
        }

        protected override System.Func<System.TimeSpan> TimerValue
        {
            get
            {
                // The delegate re-reads the offer's Timeout on each call and gives zero when the
                // manager or the offer is absent.
                return () =>
                       {
                           if (PaymentManager.Instance != null && PaymentManager.Instance.PersonalOffer != null)
                           {
                               return PaymentManager.Instance.PersonalOffer.Timeout;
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
            get { return 2; }
        }

        protected override SpecialOfferType OfferType
        {
            get { return SpecialOfferType.PERSONAL_OFFER; }
        }

        protected override System.Action ButtonAction
        {
            get
            {
                // A processing overlay shows while store data is requested; the callback removes
                // it and opens the personal-offer dialog with that data. The click is logged at
                // once, before the request completes.
                return () =>
                       {
                           UIProcessing.Instantiate();
                           if (PaymentManager.Instance != null)
                           {
                               PaymentManager.Instance.Request(_StoreData =>
                                                               {
                                                                   UIProcessing.DestroyInstance();
                                                                   UIDialogPersonalOffer.Instantiate(_StoreData);
                                                               });
                           }
                           StatisticManager.LogUIButtonClick("personal_offer_newsfeed");
                       };
            }
        }

        public override bool IsEnabled()
        {
            // Enabled only when the manager and the offer exist and the offer reports IsEnabled.
            return PaymentManager.Instance != null && PaymentManager.Instance.PersonalOffer != null && PaymentManager.Instance.PersonalOffer.IsEnabled;
        }
    }
}
