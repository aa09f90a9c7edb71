/*
 * Builds the sales category page directly from the active sale: a tinted background, a banner
 * image, a countdown and a button that opens the store. CreateView draws these straight into the
 * given group and returns null in place of an event list, whether or not a sale exists. Small
 * helpers read the sale end time and timeout from the sale's first entry, and the banner and
 * colour from the appearance itself. Statistics are logged when the page is built and again when
 * the button is clicked.
 */
using UnityEngine;
using System;
using System.Linq;

namespace NewsFeed
{
    public class SalesCategory : NewsFeedCategory
    {
        public override ServerEventType Type { get { return ServerEventType.Sale; } }

        public override UIStyle CategoryIcon { get { return UIRender.GetStyle("news_feed_category_icon_sales"); } }
        public override string CategoryTitle { get { return Language.Get("NEWS_FEED_SALE"); } }

        public override bool IsEnabled()
        {
            return PaymentManager.Instance != null && PaymentManager.Instance.ActiveSale != null;
        }

        public override UIGrouppedEventsList CreateView(UINode _Group)
        {
            if (PaymentManager.Instance != null && PaymentManager.Instance.ActiveSale != null)
            {
                PaymentManager.Instance.ReadSales();

                UIStyle style = new UIStyle(UIRender.GetStyle("white_pattern"));
                // The background is the white pattern tinted with the sale colour. It is widened
                // by 10 units on each side of the group rect.
                style.StateNormal.ColorMask = GetSalesBannerColor(PaymentManager.Instance.ActiveSale);

                UIImage.Create(_Group, "background_image", new Rect(_Group.RectInLCS.xMin - 10f, _Group.RectInLCS.yMin, _Group.RectInLCS.width + 20f, _Group.RectInLCS.height), style);
                UINode bannerNode = UINode.Create(_Group, "banner_node", _Group.RectInLCS);

                CreateBanner(_Group, bannerNode, PaymentManager.Instance.ActiveSale);
                CreateTimer(_Group, bannerNode, PaymentManager.Instance.ActiveSale);
                CreateButton(_Group, bannerNode);

                // Each build of the page logs the category selection with the sale end time, plus
                // a finished-time banner stat for the active sale.
                StatisticManager.LogNewsFeedCategorySelected(ServerEventType.Sale, GetSaleTimeOver(PaymentManager.Instance.ActiveSale));
                StatisticManager.LogGlobalSaleBannerStats(BannerStatsEventType.TIME_FINISHED, "news_feed_sales", PaymentManager.Instance.ActiveSale.SaleTimeOver, PaymentManager.Instance.ActiveSale.SaleID);
            }

            return null;
        }
        
        static void CreateBanner(UINode _Group, UINode _BannerNode, PaymentManager.StoreAppearance _Appearance)
        {
            UIStyle imageStyle = AtlasManager.instance.PrefetchGenericImage(GetSalesBanner(_Appearance), int.MaxValue);

            UIWebImage banner = UIWebImage.Create(_BannerNode, "banner", new Rect(), imageStyle);
            
            // While the web image is not yet valid, the banner rect is set on its first image
            // state change instead. The handler unsubscribes itself first, which is why it is
            // declared before it is assigned, so it runs only once.
            if (!banner.ImageIsValid)
            {
                Action updateBanner = null;
                updateBanner = () =>
                {
                    banner.OnImageStateChanged -= updateBanner;
                    banner.Rect = UINewsFeedUtility.CalculateBannerImageRect(imageStyle, _Group);
                };

                banner.OnImageStateChanged += updateBanner;
            }
            else
                banner.Rect = UINewsFeedUtility.CalculateBannerImageRect(imageStyle, _Group);
        }

        static void CreateButton(UINode _Group, UINode _BannerNode)
        {
            UINewsFeedUtility.CreateBannerButton(_Group, _BannerNode, new Vector2(280f, 56f), new Vector2(62f, 66f), Language.Get("POPUP_MENU_OPEN_URL").ToUpperInvariant(), OpenStore);
        }

        static void CreateTimer(UINode _Group, UINode _BannerNode, PaymentManager.StoreAppearance _Appearance)
        {
            Rect timerRect = UINewsFeedUtility.CalculateRectAfterScaling(new Vector2(233f, 78f),
                new Vector2(94f, 132f), _Group);

            // Each digit cell is a sixth of the timer width. The lambda reads the timeout on every
            // call, so the countdown follows the sale.
            UITimer.Create(_BannerNode, "sale_timer", timerRect, new UISize(timerRect.width / 6, timerRect.height), () => GetSaleTime(_Appearance));
        }

        static void OpenStore()
        {
            if (PaymentManager.Instance != null && PaymentManager.Instance.ActiveSale != null)
            {
                StatisticManager.LogGlobalSaleBannerStats(BannerStatsEventType.AREA_BTN_CLICKED, "news_feed_sales", PaymentManager.Instance.ActiveSale.SaleTimeOver, PaymentManager.Instance.ActiveSale.SaleID);
                // The store opens on the coins page when the sale's first entry is a coins item,
                // and on the chips page otherwise.
                MenuStore.Instantiate(PaymentManager.Instance.ActiveSale.FirstOrDefault().Key == StoreItem.ItemType.COINS ? UIStore.PageType.Coins : UIStore.PageType.Chips);
            }
        }

        static DateTime GetSaleTimeOver(PaymentManager.StoreAppearance _Appearance)
        {
            return _Appearance.FirstOrDefault().Value.SaleTimeOver;
        }

        static TimeSpan GetSaleTime(PaymentManager.StoreAppearance _Appearance)
        {
            return _Appearance.FirstOrDefault().Value.SaleTimeout;
        }

        static string GetSalesBanner(PaymentManager.StoreAppearance _Appearance)
        {
            return _Appearance.SaleNewsfeedBanner;
        }

        static Color GetSalesBannerColor(PaymentManager.StoreAppearance _Appearance)
        {
            return _Appearance.SaleBackgroundColor;
        }
    }
}
