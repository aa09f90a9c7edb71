/// <summary>
/// Bundles the styles that store item views draw with, chosen per item type. Create gives COINS a
/// gold set with HighlightItem false, and every other type a chips set with HighlightItem true. In
/// the chips set the buy button, passed-progress text and bonus corner banner switch to their VIP
/// variants when VipManager.instance.VipSkinEnabled is on. The chips set leaves TierViewBgOverlay
/// unset, and UIStoreItemShowcaseView checks for null before drawing it. Styles are looked up by
/// name on each call.
/// </summary>
public class UIStoreSkin
{
	public UIStyle Frame;
	public UIStyle InnerFrame;
	public UIStyle FrameLeft;
	public UIStyle FrameRight;
	public UIStyle FrameBack;
	public UIStyle FrameBackActive;
	public UIStyle BuyButton;

	public UIStyle ItemTitle;
	public UIStyle ItemPrice;
	public UIStyle ItemTitleActive;
	public UIStyle ItemPriceActive;

	public UIStyle FreeFlag;

	public UIStyle TierViewInnerBg;
	public UIStyle ProgressBg;
	public UIStyle ProgressBaseStep;
	public UIStyle ProgressBaseStepMiddle;
	public UIStyle ProgressBaseStepLast;
	public UIStyle TierViewBgOverlay;
	public UIStyle BannerCornerMiddle;
	public UIStyle BannerHorizontalMiddle;
	public UIStyle BannerCornerBase;
	public UIStyle DescTextStyle;
	public UIStyle ImageDescTextStyle;
	public UIStyle PassedProgressText;

	public bool HighlightItem;

	public static UIStoreSkin Create (StoreItem.ItemType _ItemType)
	{
		switch (_ItemType) {
		case StoreItem.ItemType.COINS:
			return new UIStoreSkin ()
			{
				Frame = UIRender.GetStyle ("store_gold_coins_item_frame"),
				FrameLeft = UIRender.GetStyle("store_gold_coins_item_frame_l"),
				FrameRight = UIRender.GetStyle("store_gold_coins_item_frame_r"),
				FrameBack = UIRender.GetStyle("store_gold_coins_item_frame_back"),
				FrameBackActive = UIRender.GetStyle ("menu_inner_tile_store_coins"),

				ItemTitle = UIRender.GetStyle("store_gold_coins_item_title"),
				ItemPrice = UIRender.GetStyle("store_gold_coins_item_price"),

				BuyButton = UIRender.GetStyle ("store_gold_coins_buy_button"),

				FreeFlag = UIRender.GetStyle ("store_gold_free_flag"),

				InnerFrame = UIRender.GetStyle("menu_inner_frame_store_gold"),
				TierViewBgOverlay = UIRender.GetStyle ("store_gold_tier_view_overlay"),

				ProgressBg = UIRender.GetStyle ("store_bonus_progress_view_base_gold"),
				ProgressBaseStep = UIRender.GetStyle ("store_bonus_progress_view_0_gold"),
				ProgressBaseStepMiddle = UIRender.GetStyle ("store_bonus_progress_view_2_gold"),
				ProgressBaseStepLast = UIRender.GetStyle ("store_bonus_progress_view_4_gold"),
				TierViewInnerBg = UIRender.GetStyle ("menu_Store_tier_view_inner_bg_gold"),
				BannerCornerMiddle = UIRender.GetStyle ("store_badge_bonus_2_gold"),
				BannerHorizontalMiddle = UIRender.GetStyle ("store_item_bonus_banner_2_gold"),
				DescTextStyle = UIRender.GetStyle ("store_text_narrow_gold"),
				ImageDescTextStyle = UIRender.GetStyle ("store_text_narrow"),
				PassedProgressText = UIRender.GetStyle ("store_bonus_progress_text_passed_gold"),

				ItemTitleActive = UIRender.GetStyle ("store_chips_item_title_active_gold"),
				ItemPriceActive = UIRender.GetStyle ("store_chips_item_price_active_gold"),
				BannerCornerBase = UIRender.GetStyle ("store_badge_bonus_common_gold"),

				HighlightItem = false
			};
		}

		return new UIStoreSkin ()
		{
			Frame = UIRender.GetStyle ("store_chips_item_frame"),
			FrameLeft = UIRender.GetStyle("store_chips_item_frame_l"),
			FrameRight = UIRender.GetStyle("store_chips_item_frame_r"),
			FrameBack = UIRender.GetStyle("store_chips_item_frame_back"),
			FrameBackActive = UIRender.GetStyle ("menu_inner_tile_store"),

			ItemTitle = UIRender.GetStyle("store_chips_item_title"),
			ItemPrice = UIRender.GetStyle("store_chips_item_price"),
			ItemTitleActive = UIRender.GetStyle("store_chips_item_title_active"),
			ItemPriceActive = UIRender.GetStyle("store_chips_item_price_active"),

			FreeFlag = UIRender.GetStyle ("store_chips_free_flag"),

			InnerFrame = UIRender.GetStyle("menu_inner_frame_store"),

			ProgressBg = UIRender.GetStyle ("store_bonus_progress_view_base"),
			ProgressBaseStep = UIRender.GetStyle ("store_bonus_progress_view_0"),
			ProgressBaseStepMiddle = UIRender.GetStyle ("store_bonus_progress_view_2"),
			ProgressBaseStepLast = UIRender.GetStyle ("store_bonus_progress_view_4"),
			TierViewInnerBg = UIRender.GetStyle ("menu_inner_tile_store"),
			BannerCornerMiddle = UIRender.GetStyle ("store_badge_bonus_2"),
			BannerHorizontalMiddle = UIRender.GetStyle ("store_item_bonus_banner_2"),
			DescTextStyle = UIRender.GetStyle ("store_text_narrow"),
			ImageDescTextStyle = UIRender.GetStyle ("store_text_narrow"),
			BuyButton = VipManager.instance.VipSkinEnabled ? UIRender.GetStyle("store_chips_buy_button_vip") : UIRender.GetStyle ("store_chips_buy_button"),
			PassedProgressText = VipManager.instance.VipSkinEnabled ? UIRender.GetStyle ("store_bonus_progress_text_passed_vip") : UIRender.GetStyle ("store_bonus_progress_text_passed"),
			BannerCornerBase = VipManager.instance.VipSkinEnabled ? UIRender.GetStyle ("store_badge_bonus_common_vip") : UIRender.GetStyle ("store_badge_bonus_common"),

			HighlightItem = true
		};
	}
}
