/*
 * Builds a store card for one StoreItem. StoreShowcaseItem pairs the item with a UIStoreSkin, maps
 * its badge ID to a badge type, and builds its view through Create. Create lays out a "normal" and
 * an "active" layer, which it hands to the item through Set. It adds frames, a background, title
 * and price for StoreTier items, an icon, a free flag or a ribbon or banner, and a full-card tap
 * button.
 */
using UnityEngine;
using System;

public class UIStoreItemShowcaseView : UINode
{
	public enum ItemBadgeType
	{
		None,
		Ribbon_BestPrice,
		Ribbon_MostPopular,
		Ribbon_Bonus_Progressive,
		Ribbon_Bonus_Common,
		Banner_Timer,
		Banner_Bonus,
		Banner_Global
	}

	public class StoreShowcaseItem : ShowcaseItem
	{
		public ItemBadgeType BadgeType { get; set; }

		public UIStoreSkin Skin { get; private set; }

		public StoreItem Item { get; private set; }

		public StoreShowcaseItem(UIStoreSkin _Skin, StoreItem _Item)
		{
			Skin = _Skin;
			Item = _Item;
			// Only three badge IDs are mapped; any other leaves None, and the public setter lets
			// the progressive or banner types be assigned later.
			switch (_Item.BadgeTypeID)
			{
				case StoreItem.BadgeType.BEST_PRICE:
					BadgeType = ItemBadgeType.Ribbon_BestPrice;
					break;

				case StoreItem.BadgeType.MOST_POPULAR:
					BadgeType = ItemBadgeType.Ribbon_MostPopular;
					break;

				case StoreItem.BadgeType.BONUS_COMMON:
					BadgeType = ItemBadgeType.Ribbon_Bonus_Common;
					break;
			}
		}

		public override void CreateView(UINode _Node, string _ID, Rect _Rect, System.Action _OnSelect)
		{
			UIStoreItemShowcaseView.Create(_Node, _ID, _Rect, this, _OnSelect);
		}
	}

	public static UIStoreItemShowcaseView Create(UINode _Group, string _ID, Rect _Rect, StoreShowcaseItem _Item, System.Action _OnClick)
	{
		UIStoreItemShowcaseView _UIBadge = UITools.CreateObject<UIStoreItemShowcaseView>(_Group, _ID);
		_UIBadge.Create(_Rect, _Item, _OnClick);
		return _UIBadge;
	}

	public const int ITEM_WIDTH = 170;

	public const int ITEM_HEIGHT = 242;

	/// <summary>
	/// Icon width; the icon height is fixed at 120 in Create.
	/// </summary>
	public const int ICON_SIZE = 160;

	private void Create(Rect _Rect, StoreShowcaseItem _Item, System.Action _OnClick)
	{
		Create(_Rect);

		// Unity's RectOffset.Add grows the rect by 5 on each side and shifts its top down 3 while
		// adding 7 to its height, e.g. 170×242 becomes 180×249.
		Rect _CardRect = new RectOffset(5, 5, -3, 10).Add(this.RectInLCS);

		UINode _Tier = UINode.Create(this, "normal", this.RectInLCS, false);
		UINode _ActiveTier = UINode.Create(this, "active", this.RectInLCS, false);

		_Item.Set(this, _ActiveTier, _Tier);

		UIStyle _FrameLeftStyle = _Item.Skin.FrameLeft;
		UIStyle _FrameRightStyle = _Item.Skin.FrameRight;

		// Splits the card at its middle minus half of FrameRight's left border, so the right half
		// is that border wider; for width 180 and border 20, left gets 80 and right 100, starting
		// at 80.
		Rect _LeftFrameRect = new Rect(_CardRect.x, _CardRect.y, _CardRect.width * 0.5f - _FrameRightStyle.Border.left * 0.5f, _CardRect.height);
		Rect _RightFrameRect = new Rect(_CardRect.x + _CardRect.width * 0.5f - _FrameRightStyle.Border.left * 0.5f, _CardRect.y, (_CardRect.width + _FrameRightStyle.Border.left) * 0.5f, _CardRect.height);

		Rect _LeftInnerRect = _FrameLeftStyle.RemovePaddingFromRect(_LeftFrameRect);
		Rect _RightInnerRect = _FrameRightStyle.RemovePaddingFromRect(_RightFrameRect);

		// The background spans both inner widths, taking x, y and height from the left part.
		Rect _BackgroundRect = new Rect(_LeftInnerRect.x, _LeftInnerRect.y, _LeftInnerRect.width + _RightInnerRect.width, _LeftInnerRect.height);

		UIImage.Create(_Tier, "back", _BackgroundRect, _Item.Skin.FrameBack);

		UIFrame.Create(_Tier, "frame", _Item.Skin.Frame.AddPaddingToRect(_BackgroundRect), _Item.Skin.Frame);

		if (_Item.Item is StoreTier)
		{
			UIText.Create(_Tier, "title", new Rect(_BackgroundRect.x, _BackgroundRect.yMax - 45f, _BackgroundRect.width, 20f), _Item.Item.Title, _Item.Skin.ItemTitle);
			UIText.Create(_Tier, "price", new Rect(_BackgroundRect.x, _BackgroundRect.yMax - 25f, _BackgroundRect.width, 20f), _Item.Item.Price, _Item.Skin.ItemPrice);
		}

		var _IsActiveStateItemHighlighted = false;
		var _ActiveBackPadding = new RectOffs(-3f, 3f, 0f, 18f);
		if (_Item.Item is StoreTier && !String.IsNullOrEmpty((_Item.Item as StoreTier).Background))
		{
			var _BackColor = (_Item.Item as StoreTier).BackgroundColor;
			// Weighs the colour with relative luminance weights; below 0.45 counts as dark, e.g.
			// pure blue gives 0.07. Dark backgrounds keep the normal title and price styles on the
			// active layer.
			_IsActiveStateItemHighlighted = 0.21f * _BackColor.r + 0.72f * _BackColor.g + 0.07f * _BackColor.b < 0.45f;

			var _ActiveBackground = UIImage.Create(_ActiveTier, "back", _ActiveBackPadding.Add(_BackgroundRect), UIRender.GetStyle("white_pattern"));
			_ActiveBackground.Color = _BackColor;
		}
		else
		{
			UIImage.Create(_ActiveTier,
				"back",
				_ActiveBackPadding.Add(_BackgroundRect),
				_Item.Skin.FrameBackActive);

			if (_Item.Skin.TierViewBgOverlay != null)
			{
				UIImage.Create(_ActiveTier,
					"pattern",
					_ActiveBackPadding.Add(_BackgroundRect),
					UIStyleStateType.Normal,
					_Item.Skin.TierViewBgOverlay);
			}
		}

		// Reassigned, so the active frames get different padding from the active background.
		_ActiveBackPadding = new RectOffs(0f, 0f, 0f, 13f);
		UIFrame.Create(_ActiveTier, "frame_l", _ActiveBackPadding.Add(_LeftFrameRect), _FrameLeftStyle);
		UIFrame.Create(_ActiveTier, "frame_r", _ActiveBackPadding.Add(_RightFrameRect), _FrameRightStyle);

		if (_Item.Item is StoreTier)
		{
			UIText.Create(_ActiveTier, "title", new Rect(_BackgroundRect.x, _BackgroundRect.yMax - 45f, _BackgroundRect.width, 20f),
				_Item.Item.Title, _IsActiveStateItemHighlighted ? _Item.Skin.ItemTitle : _Item.Skin.ItemTitleActive);

			UIText.Create(_ActiveTier, "price", new Rect(_BackgroundRect.x, _BackgroundRect.yMax - 25f, _BackgroundRect.width, 20f),
				_Item.Item.Price, _IsActiveStateItemHighlighted ? _Item.Skin.ItemPrice : _Item.Skin.ItemPriceActive);
		}

		// Centres the 120-high icon in the background minus 45 kept for title and price; height
		// 230 gives (230 - 165) / 2 = 32.5 below the top. Banners push it 20 lower.
		var _ItemImageRectY = _BackgroundRect.y + (_BackgroundRect.height - 45 - 120f) / 2f;
		if (_Item.BadgeType == ItemBadgeType.Banner_Global
			|| _Item.BadgeType == ItemBadgeType.Banner_Bonus
			|| _Item.BadgeType == ItemBadgeType.Banner_Timer)
		{
			_ItemImageRectY += 20f;
		}

		UIWebImage.Create(this,
			"image",
			new Rect(_BackgroundRect.x + (_BackgroundRect.width - ICON_SIZE) / 2f, _ItemImageRectY, ICON_SIZE, 120f),
			AtlasManager.instance.PrefetchGenericImage(_Item.Item.Icon));

		// Free items always get a flag showing their price text plus a ribbon, whatever their
		// badge type.
		if (_Item.Item is FreeItem)
		{
			UILabel.Create(this, "flag", new Rect(_BackgroundRect.x - 2f, _BackgroundRect.yMax - 55f, _BackgroundRect.width - 20, 48), _Item.Item.Price, _Item.Skin.FreeFlag);

			UIStoreItemRibbon.Create(this, "store_item_badge", _BackgroundRect, _Item);
		}

		if (_Item.Item is StoreTier)
		{
			// Banner_Global creates no badge here; it only lowers the icon.
			switch (_Item.BadgeType)
			{
				case ItemBadgeType.Ribbon_BestPrice:
				case ItemBadgeType.Ribbon_MostPopular:
				case ItemBadgeType.Ribbon_Bonus_Progressive:
				case ItemBadgeType.Ribbon_Bonus_Common:
					UIStoreItemRibbon.Create(this, "store_item_badge", _BackgroundRect, _Item);
					break;
				case ItemBadgeType.Banner_Timer:
				case ItemBadgeType.Banner_Bonus:
					UIStoreItemBanner.Create(this, "store_item_sale_badge", RectInLCS, _Item);
					break;
			}
		}

		// Spans the whole card with no text or style and runs _OnClick when tapped.
		UIButton.Create(this,
			"tap_area",
			RectInLCS,
			string.Empty,
			UIStyle.none,
			_OnClick);
	}
}
