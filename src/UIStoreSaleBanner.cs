/*
 * Draws a store-wide sale banner: a background with a tiled pattern, a dot strip, a star showing
 * the sale multiplier, an optional countdown on the right, and the sale text between star and
 * timer. The text uses a short localized key when that gap is narrow, and otherwise a key specific
 * to the item type and multiplier.
 */
using UnityEngine;

public class UIStoreSaleBanner : UINode
{
    #region creating methods

    public static UIStoreSaleBanner Create(UINode _Parent, string _ID, Rect _Rect, PaymentManager.ItemAppearance _ItemAppearance, StoreItem.ItemType _ItemType)
    {
        UIStoreSaleBanner instance = UITools.CreateObject<UIStoreSaleBanner>(_Parent, _ID);
        instance.Create(_Rect, _ItemAppearance, _ItemType);
        return instance;
    }

    private void Create(Rect _Rect, PaymentManager.ItemAppearance _ItemAppearance, StoreItem.ItemType _ItemType)
    {
        Create(_Rect);

        UIStyle bannerStyle = UIRender.GetStyle(@"store_global_banner");

        UIImage.Create(this, "global_banner", RectInLCS, UIStyleStateType.Normal, bannerStyle);
        UIImage.Create(this, @"pattern", new Rect(5, 7, RectInLCS.width - 9, RectInLCS.height - 18), 
            UIStyleStateType.Normal, UIRender.GetStyle("store_global_banner_tile"));

        UIStyle dotStyle = UIRender.GetStyle("store_global_sale_dot");
        // One dot unit is a quarter of the sprite width; the strip width is rounded to whole units
        // and then trimmed by 9 on the left and 10 on the right.
        float dotImageWidth = dotStyle.GetSpriteSize(UIStyleStateType.Normal).width / 4.0f;
        UIImage.Create(this, @"dots", new Rect(9, 0, Mathf.Round(RectInLCS.width / dotImageWidth) * dotImageWidth - 9 - 10, RectInLCS.height), 
            UIStyleStateType.Normal, dotStyle);

        float intervalBetweenCircles = 0.0f;
        UIStyle sparkStyle = UIRender.GetStyle("store_global_star");
        UISize starSize = sparkStyle.GetSpriteSize(UIStyleStateType.Normal);
        
        UINode sparkPivot = UIImage.Create(this, @"star", new Rect(20, -starSize.height / 2.0f + 33, starSize.width, starSize.height), sparkStyle);
        intervalBetweenCircles = sparkPivot.Rect.xMax;
        UIText.Create(sparkPivot, "x", sparkPivot.RectInLCS, string.Format("x{0}", _ItemAppearance.SaleMultiplier), UIRender.GetStyle(@"store_global_x_style"));
        
        // Node height minus 27, rounded down to an even integer. Example: height 80 gives 53, then
        // 26 × 2 = 52.
        int timerWidth = (int)((RectInLCS.height - 27) / 2.0f) * 2;
        // 114 wide, placed inside the right border with a further 15 gap, vertically centred and
        // raised by 2.
        Rect timerRect = new Rect(RectInLCS.width - bannerStyle.Border.right - 114 - 15, (RectInLCS.height - timerWidth) / 2.0f - 2, 114, timerWidth);

        // The delegate reads SaleTimeout on every call; the text below still ends at the timer's
        // left edge when no timer is drawn.
        if (_ItemAppearance.SaleTimeout.TotalSeconds > 0)
        {
            UITimer.Create(this, "timer", timerRect, new UISize(timerWidth / 2.0f, timerWidth), 
                delegate { return _ItemAppearance.SaleTimeout; }, false, null, null, true);
        }

        // A gap under 510 selects the short text.
        float intervalBetweenCirclesAndTimer = timerRect.xMin - intervalBetweenCircles;
        UIText.Create(this, @"sale", new Rect(intervalBetweenCircles, 11, intervalBetweenCirclesAndTimer, RectInLCS.height - 27), 
            GetGlobalBannerText(_ItemAppearance, _ItemType, intervalBetweenCirclesAndTimer < 510), UIRender.GetStyle("store_global_sale_text"));
    }

    private static string GetGlobalBannerText(PaymentManager.ItemAppearance _Appearance, StoreItem.ItemType _ItemType, bool _Short)
    {
        // Short mode skips the type-specific key and returns the short text directly.
        if (_Short)
        {
            return Language.Get("STORE_GLOBAL_SALE_BADGE_SHORT");
        }

        string format = string.Empty;
        switch (_ItemType)
        {
            case StoreItem.ItemType.CHIPS:
                format = @"STORE_GLOBAL_{0}X_CHIPS_SALE_BADGE";
                break;
            case StoreItem.ItemType.COINS:
                format = @"STORE_GLOBAL_{0}X_COINS_SALE_BADGE";
                break;
        }

        // The key embeds the multiplier, e.g. 2 gives STORE_GLOBAL_2X_CHIPS_SALE_BADGE for chips;
        // the short text is passed as the fallback argument.
        return Language.Get(string.Format(format, _Appearance.SaleMultiplier), false, Language.Get(@"STORE_GLOBAL_SALE_BADGE_SHORT"));
    }
    #endregion
}
