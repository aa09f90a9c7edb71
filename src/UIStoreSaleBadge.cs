/*
 * Shows a tier's bonus as a localized percentage on a background that reaches past both sides of
 * the badge rect.
 */
using UnityEngine;

public class UIStoreSaleBadge : UINode
{
	public static UIStoreSaleBadge Create (UINode _Group, string _ID, Rect _Rect, StoreTier _StoreItem)
	{
		UIStoreSaleBadge _Badge = UITools.CreateObject<UIStoreSaleBadge>(_Group, _ID);
		_Badge.Create(_Rect, _StoreItem);
		return _Badge;
	}

	private void Create (Rect _Rect, StoreTier _StoreItem)
	{
		Create (_Rect);

		UIStyle _ItemBGSyle = UIRender.GetStyle ("store_sale_badge_item_bg");
		// The frame extends this far beyond each side, e.g. a left border of 20 adds 16 per side,
		// 32 in all.
		float _BGShift = _ItemBGSyle.Border.left - 4;
		Rect _FrameRect = new Rect (-_BGShift, 4f, RectInLCS.width + _BGShift * 2f, 54f);

		UIImage.Create (this, "badge_frame", _FrameRect, UIRender.GetStyle ("store_sale_badge_item_bg"));

		// BonusCur is scaled by 100, so 0.25 is passed as 25.
		string _ItemBonusText = Language.Format ("STORE_SALES_BONUS", _StoreItem.BonusCur * 100);
		UIText.Create (this, "store_sale_badge_item_text", _ItemBGSyle.Padding.Remove (_FrameRect), _ItemBonusText, UIRender.GetStyle ("store_sale_badge_item_text"));
	}
}
