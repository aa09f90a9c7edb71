/*
 * Renders a custom advertising category from the news feed settings of AdvertisingManager's first
 * ad. Without such an ad the category is disabled, has an empty title and icon, and CreateView
 * draws nothing. CreateView otherwise draws a tinted background, an image banner that opens the ad
 * link, and optionally a countdown and a button. It then logs statistics and returns null rather
 * than a list. AdProperty is read again on every access, so each use sees the current first ad.
 */
using System;
using UnityEngine;

namespace NewsFeed
{
    public class CustomEventCategory : NewsFeedCategory
    {
        private AdvertisingManager.NewsFeed AdProperty { get { return AdvertisingManager.Instance.FirstAd == null ? null : AdvertisingManager.Instance.FirstAd.NewsFeed; } }

        public override ServerEventType Type { get { return ServerEventType.Custom; } }

        public override UIStyle CategoryIcon { get { return AdProperty != null ? AtlasManager.instance.PrefetchGenericImage(AdProperty.IconPath) : new UIStyle(); } }

        public override string CategoryTitle { get { return AdProperty != null ? AdProperty.Title : string.Empty; } }

        public override bool IsEnabled()
        {
            return AdProperty != null;
        }

        public override UIGrouppedEventsList CreateView(UINode _Group)
        {
            if (AdProperty == null)
            {
                return null;
            }

            UIStyle whiteBgStyle = new UIStyle(UIRender.GetStyle("white_pattern"));
            whiteBgStyle.StateNormal.ColorMask = AdProperty.BgColor;
            // The background reaches 10 units past the group on the left and on the right.
            UIImage.Create(_Group, "background_image", new Rect(_Group.RectInLCS.xMin - 10f, _Group.RectInLCS.yMin, _Group.RectInLCS.width + 20f, _Group.RectInLCS.height), whiteBgStyle);

            UINode bannerNode = UINode.Create(_Group, "banner_node", _Group.RectInLCS);

            CreateBanner(_Group, bannerNode);

            if (AdProperty.TimerIsVisible == true)
            {
                CreateTimer(_Group, bannerNode);
            }

            if (AdProperty.ButtonIsVisible == true)
            {
                CreateButton(_Group, bannerNode);
            }

            // Both statistics are logged on every CreateView call that gets this far.
            StatisticManager.LogNewsFeedCustomBannerStats(BannerStatsEventType.TIME_FINISHED, AdProperty);
            StatisticManager.LogNewsFeedCustomCategorySelected(AdProperty);

            return null;
        }

        private void CreateBanner(UINode _Group, UINode _BannerNode)
        {
            var imageStyle = AtlasManager.instance.PrefetchGenericImage(AdProperty.BgPath);
            // Created with an empty rect; the real rect is set once the image can be measured.
            var banner = UIWebButton.Create(_BannerNode, "banner", new Rect(), imageStyle, true, false, Goto, null);
            // While the image is not ready the banner stays hidden. updateBanner is declared null
            // first so the lambda can remove itself, which sizes and shows the banner on the first
            // image state change only.
            if (banner.ImageIsValid == false)
            {
                Action updateBanner = null;
                updateBanner = () =>
                {
                    banner.OnImageStateChanged -= updateBanner;
                    banner.Rect = UINewsFeedUtility.CalculateBannerImageRect(imageStyle, _Group);
                    banner.SetLayerVisibility(true);
                };
                banner.OnImageStateChanged += updateBanner;
                banner.SetLayerVisibility(false);
            }
            else
            {
                banner.Rect = UINewsFeedUtility.CalculateBannerImageRect(imageStyle, _Group);
            }
        }

        private void Goto()
        {
            if (AdProperty != null)
            {
                StatisticManager.LogNewsFeedCustomBannerStats(BannerStatsEventType.AREA_BTN_CLICKED, AdProperty);
                UrlProcessor.Open(AdProperty.ButtonLink);
            }
        }
        
        private void CreateButton(UINode _Group, UINode _BannerNode)
        {
            // A 280x56 button whose offset depends on ButtonPosition; its click goes through Goto,
            // which does nothing once the ad is gone.
            UINewsFeedUtility.CreateBannerButton(_Group, _BannerNode, new Vector2(280, 56), AdProperty.ButtonPosition == BannerButtonPosition.BottomLeft ? new Vector2(220, 20) : new Vector2(62, 66), AdProperty.ButtonText.ToUpperInvariant(), () => Goto());
        }

        private void CreateTimer(UINode _Group, UINode _BannerNode)
        {
            // Size first, then position, each picked by ButtonPosition, then scaled against the
            // group by CalculateRectAfterScaling.
            Rect box = UINewsFeedUtility.CalculateRectAfterScaling(AdProperty.ButtonPosition == BannerButtonPosition.BottomLeft 
                                                                        ? new Vector2 (166, 48) 
                                                                        : new Vector2 (233, 78),
                                                                    AdProperty.ButtonPosition == BannerButtonPosition.BottomLeft 
                                                                        ? new Vector2(277, 86) 
                                                                        : new Vector2(94, 132), _Group);

            // The size argument is one sixth of the box width by its full height. The countdown
            // re-reads AdProperty whenever the timer asks and shows zero once the ad is gone.
            UITimer.Create(_BannerNode, "sale_timer", box, new UISize(box.width / 6f, box.height), () => ((AdProperty != null) ? AdProperty.TimerLimit - DateTime.Now : TimeSpan.Zero));
        }

    }

}
