/*
 * Builds a wide store row for one tier, left to right: icon, description, then a right-hand column
 * holding the bonus flag and the buy button. The background is either the tier's custom background
 * with a tinted gradient strip, or an icon highlight from the skin. The buy button shows the gift
 * or plain price label and passes the tier to the given action.
 */
using UnityEngine;

public class UIStoreTierViewFull : UIStoreItemView
{
	public static UIStoreTierViewFull Create (UINode _Parent, string _ID, Rect _Rect, StoreTier _Item, WelcomeBonus _WelcomeBonus,
		System.Action<StoreTier> _Action, bool _IsGift, UIStoreSkin _Skin)
	{
		UIStoreTierViewFull viewItem = UITools.CreateObject<UIStoreTierViewFull>(_Parent, _ID);
		viewItem.Create(_Rect, _Item, _WelcomeBonus, _Action, _IsGift, _Skin);

		return viewItem;
	}

	private void Create (Rect _Rect, StoreTier _Item, WelcomeBonus _WelcomeBonus, System.Action<StoreTier> _Action, bool _IsGift, UIStoreSkin _Skin)
	{
		base.Create (_Rect);
		// A null tier leaves only the base node.
		if (_Item == null)
		{
			return;
		}

		//add tier logotype
		if (_Skin.TierViewBgOverlay != null)
		{
			UIImage.Create(this, "pattern",
				RectInLCS,
				_Skin.TierViewBgOverlay);
		}

		// A custom background gets a 100-unit gradient tinted with the tier's BackgroundColor;
		// without one, the icon highlight is drawn instead.
		if (CrtCustomBg(_Item).IsNotNULL())
		{
			UIImage.Create(this, "gradient",
				new Rect (0, 0, RectInLCS.width, 100),
				UIRender.GetStyle("store_bg_gradient")).Color = _Item.BackgroundColor;
		} else
		{
			CrtIconHighlight(_Item, _Skin);
		}

		//add tier icon image
		CrtIcon(_Item.Icon, IconRect);

		//add text item info
		float desc_Width = RectInLCS.width * 0.67f - IconRect.xMax - (44+26);
		Rect descRect = new Rect (IconRect.xMax + 10, 0, desc_Width, RectInLCS.height);
		CrtDesc( _Item, descRect, string.IsNullOrEmpty(_Item.Background) ? _Skin.DescTextStyle : _Skin.ImageDescTextStyle);

		float bonusFlagWidth = RectInLCS.width - descRect.xMax - (44+26);
		UISize progressBarSize = _Skin.ProgressBg.GetSpriteSize(UIStyleStateType.Normal);
		// Spreads the height left after the 54-unit button and the progress bar over three equal
		// gaps. With a bonus flag, the button sits one gap above the bottom; without one, it sits
		// 45 units above the bottom. The column width continues the example: 1000 - 610 - 70 =
		// 320.
		float flagFullOffset = (RectInLCS.height - 54 - progressBarSize.height)/3;

		//create imgbutton with rounded corners
		UIButton.Create (this, "buy_button",
			new Rect (RectInLCS.width - bonusFlagWidth - 50, HaveBonusFlag(_Item, _WelcomeBonus)? RectInLCS.height - 54 - flagFullOffset : RectInLCS.yMax - 54 - 45, bonusFlagWidth, 54),
			true, true, true,
			_IsGift?Language.Format("STORE_BUTTON_BUY_GIFT", _Item.Price) : Language.Format("STORE_BUTTON_BUY", _Item.Price),
			_Skin.BuyButton,
			()=>{_Action(_Item);},
			UIButtonHoverModificator.AppearingEffect);

		// The flag takes the right 46% of the row, starts one gap from the top and is 88 units
		// tall.
		float fullDescWidth = RectInLCS.width * 0.46f;
		CreateBonusFlagView(_Item, _WelcomeBonus, new Rect (RectInLCS.width - fullDescWidth + 1, flagFullOffset, fullDescWidth, 44 + 44), _Skin);
	}
}
