/*
 * Supplies the purchase-bonus banner for the special offers feed. The base banner layout reads
 * these overrides for its title, timer label, countdown, button text and click action. The item is
 * enabled only while the payment manager holds a purchase bonus that is itself enabled.
 */
using System;
using UnityEngine;

namespace NewsFeed
{
    public class PurchaseBonusNewsFeedItemWrapper : SpecialOfferNewsFeedItemWrapper
    {
        protected override string TitleText { get { return Language.Get("POPUP_PURCHASE_BONUS_TITLE").ToUpperInvariant(); } }
        protected override string TimerText { get { return Language.Get("TOURNAMENTS_WEEKLY_TIME_REMAINS").ToUpperInvariant(); } }
        protected override Func<TimeSpan> TimerValue
        {
            get
            {
                // The countdown reads the bonus timeout on every call instead of capturing it
                // once. It falls back to zero when the manager or the bonus is absent.
                return () => {
                    if (PaymentManager.Instance != null && PaymentManager.Instance.PurchaseBonus != null)
                        return PaymentManager.Instance.PurchaseBonus.Timeout;

                    return TimeSpan.Zero;
                };
            }
        }
        protected override string ButtonText { get { return Language.Get("DAILY_QUESTS_DIALOG_BUTTON_JUMP").ToUpperInvariant(); } }

        public override int GroupId { get { return 1; } }
        protected override SpecialOfferType OfferType { get { return SpecialOfferType.PURCHASE_BONUS; } }

        protected override Action ButtonAction { get { return () => {
            UIDialogPurchaseBonus.Instantiate();

            StatisticManager.LogUIButtonClick("purchase_bonus_newsfeed");
        }; } }

        public override bool IsEnabled()
        {
            return PaymentManager.Instance != null && PaymentManager.Instance.PurchaseBonus != null && PaymentManager.Instance.PurchaseBonus.IsEnabled;
        }
    }
}
