/*
 * Draws the horizontal sale badge of a showcase item whose BadgeType is Banner_Timer or
 * Banner_Bonus; for any other type GetStyle returns null and the node stays empty. The frame is
 * widened past both sides by the style's left border minus 7. It is then filled with either the
 * bonus percentage text or a live countdown.
 */
using System;
using UnityEngine;


public class UIStoreItemBanner : UINode
{
	public static UIStoreItemBanner Create(UINode _Group, string _ID, Rect _Rect, UIStoreItemShowcaseView.StoreShowcaseItem _Item)
	{
		UIStoreItemBanner _Banner = UITools.CreateObject<UIStoreItemBanner>(_Group, _ID);
		_Banner.Create(_Rect, _Item);
		return _Banner;
	}
	
	
	private void Create(Rect _Rect, UIStoreItemShowcaseView.StoreShowcaseItem _Item)
	{
		base.Create(_Rect);

		UIStyle _BadgeStyle = GetStyle(_Item);
		if (_BadgeStyle == null) return;

		float _Reduce = _BadgeStyle.Border.left - 7;
		Rect _BadgeRectInParent = new Rect(-_Reduce, 8, RectInLCS.width + _Reduce * 2 - 1, 54);
		UIImage.Create(this, "badge_frame", _BadgeRectInParent, _BadgeStyle);
		
		// Text is shown for Banner_Bonus, and also for a timer item whose SaleTimeout has run out;
		// a BonusCur of 2 formats as 200.
		if (_Item.BadgeType == UIStoreItemShowcaseView.ItemBadgeType.Banner_Bonus || _Item.Item.SaleTimeout.TotalSeconds <= 0)
		{
			//badge
			string _BonusPercent = Language.Get("STORE_SALES_BONUS").StringFormat(_Item.Item.BonusCur * 100).ToUpperInvariant();
			UIStyle _BadgeTextStyle = new UIStyle(_BadgeStyle);
			_BadgeTextStyle.StateNormal.ColorMask = Color.white;
			UIText.Create(this, "store_sale_badge_item_text", _BadgeStyle.Border.Remove(_BadgeRectInParent), _BonusPercent, _BadgeTextStyle);
		}
		else
		{
			//timer
			Rect _TimerRectInParent = _BadgeStyle.Border.Remove(_BadgeRectInParent);
			
			// The provider reads SaleTimeout on each call, so the timer follows the item's current
			// value.
			System.Func<TimeSpan> _TimerProvider = () => _Item.Item.SaleTimeout;
			UITimer.Create(this, "timer", _TimerRectInParent, new UISize(_TimerRectInParent.height / 2.0f, _TimerRectInParent.height), _TimerProvider, true);
		}
	}
	
	/// <summary>
	/// A BonusCur of zero or up to ProgressiveLevel uses the first-level style, and below BonusMax
	/// uses the skin's middle style. Anything else uses the top style, with a VIP variant for chips
	/// while the VIP skin is on.
	/// </summary>
	private UIStyle GetStyle(UIStoreItemShowcaseView.StoreShowcaseItem _Item)
	{
		switch (_Item.BadgeType)
		{
			case UIStoreItemShowcaseView.ItemBadgeType.Banner_Timer:
			case UIStoreItemShowcaseView.ItemBadgeType.Banner_Bonus:
				if (_Item.Item.BonusCur == 0)
				{
					return UIRender.GetStyle("store_item_bonus_banner_1");
				}
				else if (_Item.Item.BonusCur <= _Item.Item.ProgressiveLevel)
				{
					return UIRender.GetStyle("store_item_bonus_banner_1");
				}
				else if (_Item.Item.BonusCur < _Item.Item.BonusMax)
				{
					return _Item.Skin.BannerHorizontalMiddle;
				}
				else if (_Item.Item.Type == StoreItem.ItemType.CHIPS && VipManager.instance.VipSkinEnabled)
				{
					return UIRender.GetStyle("store_item_bonus_banner_3_vip");
				}
				else
				{
					return UIRender.GetStyle("store_item_bonus_banner_3");
				}
			
			default: return null;
		}
	}
}
