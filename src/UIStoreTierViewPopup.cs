/*
 * Builds a single-tier popup card: a default background unless the tier has its own, the icon, a
 * sale timer across the icon's width while time remains, the description on the right 58%, and the
 * bonus flag below it.
 */
using UnityEngine;

public class UIStoreTierViewPopup : UIStoreItemView
{
	public static UIStoreTierViewPopup Create (UINode _Parent, string _ID, Rect _Rect, StoreTier _Item, WelcomeBonus _WelcomeBonus, UIStoreSkin _Skin)
	{
		UIStoreTierViewPopup viewItem = UITools.CreateObject<UIStoreTierViewPopup>(_Parent, _ID);
		viewItem.Create(_Rect, _Item, _WelcomeBonus, _Skin);

		return viewItem;
	}

	private void Create (Rect _Rect, StoreTier _Item, WelcomeBonus _WelcomeBonus, UIStoreSkin _Skin)
	{
		base.Create (_Rect);
		if (_Item == null)
		{
			return;
		}

		//add background for main image
		UINode customBg = CrtCustomBg(_Item);
		// The default background is used only when CrtCustomBg created nothing.
		if (customBg.IsNULL())
		{
			UIImage.Create(this, "bg",
				RectInLCS,
				UIRender.GetStyle("store_single_tier_bg"));
		}

		//add image above the main background
		Rect itemIconRect = IconRect;
		CrtIcon(_Item.Icon, itemIconRect);

		if (_Item.SaleTimeout.TotalSeconds > 0)
		{
			//add timer image above the main background
			Rect timerRect = new Rect (itemIconRect.x, 10, itemIconRect.width, 54);
			// The timer is 54 units tall, 10 from the top, and reads SaleTimeout through the
			// delegate each time.
			UITimer.Create(this, "timer", timerRect, new UISize(timerRect.height/2, timerRect.height), () => _Item.SaleTimeout, true);
		}
		//add text with description
		float descOffset = RectInLCS.width * 0.58f;
		// Places the flag at 142/262 of the height; a 262-high card puts it at 142.
		float flagFullOffset = RectInLCS.height - RectInLCS.height * 120 / 262;
		// The description is inset 15 units inside the right 58%. It stops at the flag when one is
		// shown, otherwise 10 units short of the full height.
		CrtDesc( _Item, new Rect(RectInLCS.width - descOffset + 15, 10, descOffset - 15,
			HaveBonusFlag(_Item, _WelcomeBonus)? flagFullOffset : RectInLCS.height - 10), string.IsNullOrEmpty(_Item.Background) ? _Skin.DescTextStyle : _Skin.ImageDescTextStyle);

		float fullDescWidth = RectInLCS.width * 0.58f;
		// The flag spans the right 58% and is 88 units tall.
		CreateBonusFlagView(_Item, _WelcomeBonus, new Rect (RectInLCS.width - fullDescWidth + 1, flagFullOffset, fullDescWidth, 88), _Skin);
	}
}
