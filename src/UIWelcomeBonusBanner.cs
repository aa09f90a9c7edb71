/*
 * Lobby banner that advertises the welcome bonus and opens the chips store. Creation records the
 * first-show time on the account, lays out the title, highlight, offer icon and play controls,
 * adds a frame with a close button, and registers the banner with the statistics watchers;
 * DoDestroy unregisters it. CanShow uses that recorded time to limit the banner to its first 24
 * hours. The play and close actions and OnWatched log banner statistics under the same fixed
 * identifiers.
 */
using System;
using UnityEngine;

public class UIWelcomeBonusBanner : UINode, AdvertisingManager.IBanner
{
    public static UIWelcomeBonusBanner Create(UINode _Group, string _ID, Rect _Rect, Action _Close) 
    {
        UIWelcomeBonusBanner banner = UITools.CreateObject<UIWelcomeBonusBanner>(_Group, _ID);
        banner.Create(_Rect, _Close);

        return banner;
    }

    public static bool CanShow 
    {
        get
        {
            // A banner that was never shown gives true. Otherwise it is showable only while less
            // than 24 hours have passed, so 23.5 hours gives true and 24 gives false.
            long? nullableTicks = Account.instance.WelcomeBonusBannerFirstShowedTicks;
            if (nullableTicks == null)
                return true;

            double hoursPassed = TimeSpan.FromTicks(DateTime.Now.Ticks - nullableTicks.Value).TotalHours;
            if (hoursPassed >= 24)
                return false;

            return true;
        }
    }

    public UINode BannerNode { get { return this; } }
    public bool IsLoaded { get { return true; } }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        StatisticManager.instance.UnregisterBannerFromStatisticWatchers(this);
    }

    public void OnWatched()
    {
        LogBannerStats(BannerStatsEventType.TIME_FINISHED);
    }

    private void Create(Rect _Rect, Action _Close)
    {
        base.Create(_Rect);
        Account.instance.UpdateShowWelcomeBannerTimeIfNeeded();

        UIImage.Create(this, "back", RectInLCS, UIRender.GetStyle("news_feed_offer_banner_background"));

        float labelWidth = RectInLCS.width;
        UIText.Create(
            this, 
            "label_caption", 
            new Rect(RectInLCS.center.x - labelWidth / 2, 25, labelWidth, 80),
            Language.Get("BANNER_WELCOME_BONUS_TITLE"), 
            UIRender.GetStyle("specials_personal_offer_banner_title")
        );

        // The icon square sits 100 below the top. Its side is capped by the height left after
        // reserving 201 and by the width minus 20: a height of 500 and a width of 300 give
        // min(299, 280) = 280.
        float availableIconBoxSide = RectInLCS.height - 201;
        float iconBoxSide = Mathf.Min(availableIconBoxSide, RectInLCS.width - 20);

        // The 168-tall highlight starts 141 above the icon's bottom edge, so it extends 27 below
        // the icon.
        UIImage.Create
        (
            this, 
            "shine", 
            new Rect(RectInLCS.center.x - 232, RectInLCS.yMin + 100 + iconBoxSide - 141, 464, 168),
            UIRender.GetStyle("news_feed_offer_banner_highlight")
        );

        UIImage.Create
        (
            this, 
            "icon", 
            new Rect(RectInLCS.center.x - iconBoxSide / 2f, RectInLCS.yMin + 100, iconBoxSide, iconBoxSide),
            PaymentManager.Instance != null 
                ? PaymentManager.Instance.GetIcon(NewsFeed.SpecialOfferType.WELCOME_BONUS, -1)
                : UIStyle.none
        );

        // The play action closes the host if a close callback was given, calls ReadEvent for the
        // welcome-bonus offer when a payment manager exists, opens the store's chips page and logs
        // the click.
        CreatePlayButton(
            this,
            () =>
            {
                if (_Close != null)
                    _Close();

                if (PaymentManager.Instance != null)
                    PaymentManager.Instance.ReadEvent(NewsFeed.SpecialOfferType.WELCOME_BONUS);
                
                MenuStore.Instantiate(UIStore.PageType.Chips);
                LogBannerStats(BannerStatsEventType.AREA_BTN_CLICKED);
            });

        // Whether a close callback was given chooses the frame style.
        UIStyle frameStyle = UIUtils.GetWindowFrameStyle(_Close != null);
        UIFrame.Create(this, "frame", frameStyle.AddPaddingToRect(RectInLCS), frameStyle);
        UIUtils.CreateDialogFrameButtonClose(this, RectInLCS, frameStyle, 
            () =>
            {
                if (_Close != null)
                    _Close();

                LogBannerStats(BannerStatsEventType.CLOSE_BTN_CLICKED);
            }
        );

        StatisticManager.instance.RegisterBannerInStatisticWatchers(this);
    }

    private void CreatePlayButton(UINode _Parent, Action _Action)
    {
        // A button with no text or style covers the whole banner and runs the same action, so a
        // tap anywhere on the banner acts like the play button.
        UIButton.Create(_Parent, "global_button", RectInLCS, string.Empty, UIStyle.none, _Action);

        const int btnWidth = 280;
        // The visible play button is 280 wide and 52 tall, centred horizontally, with its top 64
        // above the banner's bottom edge.
        UIButton.Create(
            _Parent,
            "button_play",
            new Rect((_Parent.RectInLCS.center.x - btnWidth / 2), (_Parent.RectInLCS.yMax - 64), btnWidth, 52),
            true, false, false,
            Language.Get("DAILY_QUESTS_DIALOG_BUTTON_JUMP").ToUpperInvariant(),
            null,
            UIRender.GetStyle("tournaments_window_button_play"),
            _Action,
            UIButtonHoverModificator.AppearingEffect
            );
    }

    private void LogBannerStats(BannerStatsEventType _Type)
    {
        StatisticManager.LogBannerStats(
            _Type, "lobby_center", string.Empty, 
            "special_offer_welcome_bonus", -1, 
            string.Empty, BannerEventState.ACTIVE, 0);
    }
}
