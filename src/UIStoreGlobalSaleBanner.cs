/*
 * Shows a global sale banner: a downloaded image on a coloured pattern, an optional countdown, a
 * full-size button that opens the coins or chips store page, a frame and a close button, with
 * clicks and closes logged to StatisticManager. The node stays hidden until the image reports
 * valid or three seconds pass, whichever comes first, and then runs the _Create callback once.
 * UpdateBanner drives this from Create, from DoEnable and from the image's state event. The node
 * registers with the statistic watchers in Create and unregisters on destroy.
 */
using System;
using UnityEngine;

public class UIStoreGlobalSaleBanner : UIStoreItemView, AdvertisingManager.IBanner {
    private string m_SaleID;

    private DateTime m_SaleTimeOver;

    private UIWebImage m_Banner;

    private bool m_Pending;

    private Action m_Create;

    public UINode BannerNode {
        get {
            return this;
        }
    }

    /// <summary>
    /// Reports loaded whatever the image state is.
    /// </summary>
    public bool IsLoaded {
        get {
            return true;
        }
    }

    public static UIStoreGlobalSaleBanner Create(UINode _Group, string _ID, Rect _Rect, StoreItem.ItemType _ItemType, string _SaleID, string _SaleBanner, Color _SaleBackgroundColor, Color _SaleTimerColor, DateTime _SaleTimeOver, Action _Create, Action _Close) {
        UIStoreGlobalSaleBanner banner = UITools.CreateObject<UIStoreGlobalSaleBanner>(_Group, _ID);
        banner.Create(_Rect, _ItemType, _SaleID, _SaleBanner, _SaleBackgroundColor, _SaleTimerColor, _SaleTimeOver, _Create, _Close);
        return banner;
    }

    protected override void DoEnable() {
        base.DoEnable();
        UpdateBanner();
    }

    /// <summary>
    /// Unhooks UpdateBanner so the image no longer calls into this node after it is destroyed.
    /// </summary>
    protected override void DoDestroy() {
        base.DoDestroy();
        StatisticManager.instance.UnregisterBannerFromStatisticWatchers(this);
        if (m_Banner.IsNotNULL()) {
            m_Banner.OnImageStateChanged -= UpdateBanner;
        }
    }

    protected void Create(Rect _Rect, StoreItem.ItemType _ItemType, string _SaleID, string _SaleBanner, Color _SaleBackgroundColor, Color _SaleTimerColor, DateTime _SaleTimeOver, Action _Create, Action _Close) {
        base.Create(_Rect);
        m_Create = _Create;
        m_SaleID = _SaleID;
        m_SaleTimeOver = _SaleTimeOver;
        CreateBanner(_SaleBanner, _SaleBackgroundColor);
        CreateTimer(_SaleTimeOver, _SaleTimerColor);
        // Item type COINS opens the Coins page; every other type opens Chips.
        UIButton.Create(this, "button", RectInLCS, string.Empty, null, delegate {
            StatisticManager.LogGlobalSaleBannerStats(BannerStatsEventType.AREA_BTN_CLICKED, "lobby_center", m_SaleTimeOver, _SaleID);
            MenuStore.Instantiate((_ItemType != StoreItem.ItemType.COINS) ? UIStore.PageType.Chips : UIStore.PageType.Coins, null, null, false);
        }, null);
        // The frame style depends on whether a close action was given, and the close button logs
        // its click even when _Close is null.
        UIStyle frameStyle = UIUtils.GetWindowFrameStyle(_Close != null);
        UIFrame.Create(this, "frame", frameStyle.AddPaddingToRect(RectInLCS, UIStyleStateType.Normal), frameStyle);
        UIUtils.CreateDialogFrameButtonClose(this, RectInLCS, frameStyle, delegate {
            StatisticManager.LogGlobalSaleBannerStats(BannerStatsEventType.CLOSE_BTN_CLICKED, "lobby_center", m_SaleTimeOver, _SaleID);
            if (_Close != null) {
                _Close();
            }
        }, false, UIStyle.none);
        UpdateBanner();
        StatisticManager.instance.RegisterBannerInStatisticWatchers(this);
    }

    private void CreateBanner(string _SaleBanner, Color _SaleBackgroundColor) {
        UIStyle bannerStyle = new UIStyle(UIRender.GetStyle("white_pattern"));
        bannerStyle.StateNormal.ColorMask = _SaleBackgroundColor;
        m_Banner = UIWebImage.Create(this, "banner", RectInLCS, AtlasManager.instance.PrefetchGenericImage(_SaleBanner, int.MaxValue, false), bannerStyle, false, UIScaleMode.ScaleToFillCrop, UIReflectType.None, UIWebImage.FadeAnimationType.NONE);
        m_Banner.OnImageStateChanged += UpdateBanner;
    }

    private void CreateTimer(DateTime _SaleTimeOver, Color _SaleTimerColor) {
        // No timer is built once the sale time has passed; this check and the countdown delegate
        // both use local time.
        if ((_SaleTimeOver - DateTime.Now).TotalSeconds <= 0.0) {
            return;
        }
        // Sizes scale with the banner height against 498. Example: at height 249 the scale is 0.5,
        // so the timer background is 105 by 35, centred horizontally and 8 units from the top.
        float scale = RectInLCS.height / 498f;
        Rect timerBgRect = new Rect((RectInLCS.width - scale * 210f) / 2f, 8f, scale * 210f, scale * 70f);
        // A near-yellow timer colour picks the yellow background and leaves it untinted; any other
        // colour tints the white background.
        bool isYellow = _SaleTimerColor.r > 0.83f && _SaleTimerColor.g > 0.55f && Mathf.Approximately(0f, _SaleTimerColor.b);
        UIImage timerBackground = UIImage.Create(this, "timer_bg", timerBgRect, (!isYellow) ? UIRender.GetStyle("store_timer_bg_sale_white") : UIRender.GetStyle("store_timer_bg_sale_yellow"), false);
        timerBackground.Color = ((!isYellow) ? _SaleTimerColor : Color.white);
        float padding = scale * 10f;
        Rect timerRect = new RectOffs(padding, 0f - padding, padding, 0f - padding).Add(timerBgRect);
        // The size passed is half the timer height wide and the full height tall, and the delegate
        // recomputes the remaining time from DateTime.Now on each call.
        UITimer.Create(this, "timer", timerRect, new UISize(timerRect.height / 2f, timerRect.height), () => _SaleTimeOver - DateTime.Now, true, null, null, true);
    }

    private void UpdateBanner() {
        // m_Pending stops a second hide-and-schedule while a three-second wait is already running.
        if (m_Banner.IsNULL()) {
            return;
        }
        if (m_Banner.ImageIsValid) {
            m_Pending = false;
            EnableBanner();
        } else if (!m_Pending) {
            m_Pending = true;
            SetLayerVisibility(false);
            // The method is invoked by name, so renaming EnableBanner breaks this call without a
            // compile error.
            Invoke("EnableBanner", 3f);
        }
    }

    private void EnableBanner() {
        // CancelInvoke drops the pending timeout when the image arrives first, and m_Create is
        // cleared before it runs so it fires at most once.
        CancelInvoke();
        SetLayerVisibility(true);
        if (m_Create != null) {
            Action create = m_Create;
            m_Create = null;
            create();
        }
    }

    public void OnWatched() {
        StatisticManager.LogGlobalSaleBannerStats(BannerStatsEventType.TIME_FINISHED, "lobby_center", m_SaleTimeOver, m_SaleID);
    }
}
