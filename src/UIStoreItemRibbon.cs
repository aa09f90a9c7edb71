/*
 * Draws the corner ribbon of a showcase item: a badge image at the node's top-right and one or two
 * lines of text on a pivot rotated 45 degrees. GetBadgeStyle and GetText both switch on BadgeType,
 * and if either yields nothing the node is left empty.
 */
using UnityEngine;
using System;
using System.Linq;


public class UIStoreItemRibbon : UINode
{
	public static UIStoreItemRibbon Create(UINode _Group, string _ID, Rect _Rect,
		UIStoreItemShowcaseView.StoreShowcaseItem _Item)
	{
		UIStoreItemRibbon _Ribbon = UITools.CreateObject<UIStoreItemRibbon>(_Group, _ID);
		_Ribbon.Create(_Rect, _Item);
		return _Ribbon;
	}

	private void Create(Rect _Rect, UIStoreItemShowcaseView.StoreShowcaseItem _Item)
	{
		base.Create(_Rect);
		UIStyle _BadgeStyle = GetBadgeStyle(_Item);
		if ( _BadgeStyle == null ) {
			return;
		}

		string _Text = GetText(_Item);
		if ( string.IsNullOrEmpty(_Text) ) {
			return;
		}

		// The badge sticks out 2 units past the node's right edge.
		Rect _BadgeRect = new Rect(RectInLCS.xMax - _BadgeStyle.SpriteSize.width + 2.0f, -2.0f, _BadgeStyle.SpriteSize.width, _BadgeStyle.SpriteSize.height);
		UIImage.Create(this, "badge", _BadgeRect, _BadgeStyle);
		
		UINode _Pivot = UINode.Create(this, "pivot", new Rect(_BadgeRect.x + 68, _BadgeRect.y + 29, 0.0f, 0.0f));
		_Pivot.transform.eulerAngles = new Vector3(0.0f, 0.0f, 45.0f);
		
		// Empty lines are dropped before counting, so a trailing newline does not make a second
		// line.
		string[] _Lines = _Text.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
		UIStyle _Style = new UIStyle(_BadgeStyle);
		_Style.StateNormal.ColorMask = Color.white;
		if ( _Lines.Length == 1 )
		{
			UIText.Create(_Pivot, "text", new Rect(-30, -10, 58, 24), _Lines[0], _Style).DisablePixelPerfect();
		}
		else if ( _Lines.Length == 2 )
		{
			// Each line is fitted to its box minus padding, then both lines take the smaller
			// fitted size plus 2 so they match; fits of 12 and 10 give 12 for both.
			UIStyle _StyleLine1 = _Style.GetFitStyle(_Lines[0], 43 - _Style.Padding.horizontal, 14 - _Style.Padding.vertical);
			_StyleLine1.Alignment = TextAnchor.LowerRight;
			
			UIStyle _StyleLine2 = _Style.GetFitStyle(_Lines[1], 72 - _Style.Padding.horizontal, 14 - _Style.Padding.vertical);
			_StyleLine2.Alignment = TextAnchor.UpperCenter;
			_StyleLine1.FontSize = _StyleLine2.FontSize = Math.Min(_StyleLine1.FontSize, _StyleLine2.FontSize) + 2;
			
			UIText.Create(_Pivot, "text0", new Rect(-20 - 1, -12, 43, 14), _Lines[0], _StyleLine1).DisablePixelPerfect();
			UIText.Create(_Pivot, "text1", new Rect(-36, +2, 72, 14), _Lines[1], _StyleLine2).DisablePixelPerfect();
		}
		else
		{
			// Three or more lines only log a warning and leave the ribbon without text.
			Print.LogWarning("Incorrect text for store badge: " + GetText(_Item));
		}
	}
	
	/// <summary>
	/// Progressive ribbons go by bonus level. There is none for zero or less, the skin's base style
	/// below MinNoticeableLevel, a dedicated style at exactly 1 and the skin's middle style below
	/// BonusMax. Otherwise the top style is used, with a VIP variant for chips.
	/// </summary>
	private UIStyle GetBadgeStyle(UIStoreItemShowcaseView.StoreShowcaseItem _Item)
	{
		switch ( _Item.BadgeType )
		{
			case UIStoreItemShowcaseView.ItemBadgeType.Ribbon_BestPrice:
				return VipManager.instance.VipSkinEnabled ? UIRender.GetStyle("store_badge_best_price_vip") : UIRender.GetStyle("store_badge_best_price");
			
			case UIStoreItemShowcaseView.ItemBadgeType.Ribbon_MostPopular:
				return VipManager.instance.VipSkinEnabled ? UIRender.GetStyle("store_badge_most_popular_vip") : UIRender.GetStyle("store_badge_most_popular");
				
			case UIStoreItemShowcaseView.ItemBadgeType.Ribbon_Bonus_Common:
				return _Item.Skin.BannerCornerBase;
				
			case UIStoreItemShowcaseView.ItemBadgeType.Ribbon_Bonus_Progressive:
				if ( _Item.Item.BonusCur <= 0 )
				{
					return null;
				}
				else if ( _Item.Item.BonusCur < _Item.Item.MinNoticeableLevel )
				{
					return _Item.Skin.BannerCornerBase;
				}
				else if ( _Item.Item.BonusCur == 1 )
				{
					return UIRender.GetStyle("store_badge_bonus_1");
				}
				else if ( _Item.Item.BonusCur < _Item.Item.BonusMax )
				{
					return _Item.Skin.BannerCornerMiddle;
				}
				else if ( VipManager.instance.VipSkinEnabled && _Item.Item.Type == StoreItem.ItemType.CHIPS)
				{
					return UIRender.GetStyle("store_badge_bonus_3_vip");
				}
				else 
				{
					return UIRender.GetStyle("store_badge_bonus_3");
				}

			default: return null;
		}
	}
	
	private string GetText(UIStoreItemShowcaseView.StoreShowcaseItem _Item)
	{
		switch ( _Item.BadgeType )
		{
			case UIStoreItemShowcaseView.ItemBadgeType.Ribbon_BestPrice:
				return Language.Get("BADGE_TITLE_BESTPRICE");
			
			case UIStoreItemShowcaseView.ItemBadgeType.Ribbon_MostPopular:
				return Language.Get("BADGE_TITLE_MOSTPOPULAR");
				
			default:
				// Free items show their VideoBonusLevel and others show BonusCur, times 100. Zero
				// yields an empty string, which suppresses the ribbon in Create.
				int _BonusPercent = _Item.Item is FreeItem ? ((FreeItem)_Item.Item).VideoBonusLevel : _Item.Item.BonusCur;
				return _BonusPercent > 0 ? Language.Get("STORE_BONUS").StringFormat(_BonusPercent * 100) : string.Empty;
		}
	}
}
