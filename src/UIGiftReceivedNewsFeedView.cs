/*
 * Builds a news-feed tile for a received gift, in two variants: a shop-item gift with the item's
 * icon, and a chips gift with a chip icon chosen by amount. Both variants place two text lines in
 * the middle, the gift on top and the sender below, with the sender's avatar on the right, using
 * the shared helpers. The constants fix icon and text positions in local units.
 */
using UnityEngine;

public class UIGiftReceivedNewsFeedView : UINode
{
	const float IMAGE_OFFSET = 17f;
	const float IMAGE_WIDTH = 88f;
	const float IMAGE_HEIGHT = 88f;
	
	const float CHIPS_IMAGE_OFFSET = 10f;
	const float CHIPS_IMAGE_WIDTH = 100f;
	const float CHIPS_IMAGE_HEIGHT = 100f;
	
	const float TEXT_OFFSET_X = 122f;
	const float TEXT_OFFSET_Y = 5f;
	const float TEXT_HEIGHT = 28f;
	
	public static UIGiftReceivedNewsFeedView Create(UINode _Parent, string _ID, Rect _Rect, GiftReceivedEventArgs _EventArgs)
	{
		var view = CreateObject<UIGiftReceivedNewsFeedView>(_Parent, _ID);
		view.Create(_Rect, _EventArgs);
		return view;
	}

	public static UIGiftReceivedNewsFeedView Create(UINode _Parent, string _ID, Rect _Rect, ChipsGiftedEventArgs _EventArgs)
	{
		var view = CreateObject<UIGiftReceivedNewsFeedView>(_Parent, _ID);
		view.Create(_Rect, _EventArgs);
		return view;
	}
	
	void Create(Rect _Rect, GiftReceivedEventArgs _EventArgs)
	{
		base.Create(_Rect);
		
		UICircleImage icon = UICircleImage.Create(this, "icon", new Rect(IMAGE_OFFSET, 0.5f * (_Rect.height - IMAGE_HEIGHT),
			IMAGE_WIDTH, IMAGE_HEIGHT), AtlasManager.instance.PrefetchStoreItemIcon(_EventArgs.ShopItem.Icon, false), true);
		icon.OutlineColor = Color.white;
		
		// This is the top of the two-line block, which centres two 28-high lines with a 5-unit
		// gap. For example, a height of 120 gives 29.5, and the second line starts at 62.5.
		float offset = 0.5f * (_Rect.height - TEXT_OFFSET_Y - 2 * TEXT_HEIGHT);
		float yItem2 = offset + TEXT_HEIGHT + TEXT_OFFSET_Y;
		// The text starts at 122 and stops before the right-hand avatar and its margin.
		float width = _Rect.width - TEXT_OFFSET_X - 34f - IMAGE_WIDTH;

		CreateGiftText(offset, width, _EventArgs.ShopItem.Name);
		
		// A bonus gift is shown as coming from the casino, not a user.
		if (_EventArgs.Bonus)
		{
			CreateFromText(yItem2, width, Language.Get("NOTIFICATION_GIFT_CASINO"));
			
			CreateCasinoAvatar(_Rect);
		}
		else
		{
			CreateFromText(yItem2, width, Language.Format("NOTIFICATION_GIFT_USER", _EventArgs.FromNick));
			
			CreateFriendAvatar(_Rect, _EventArgs.FromID, _EventArgs.Avatar);
		}
	}
	
	void Create(Rect _Rect, ChipsGiftedEventArgs _EventArgs)
	{
		base.Create(_Rect);
		
		string chipIcon = ChipUtilis.GetIconByAmount(_EventArgs.Amount);
		UIWebImage icon = UIWebImage.Create(this, "icon", new Rect(CHIPS_IMAGE_OFFSET, 0.5f * (_Rect.height - CHIPS_IMAGE_HEIGHT), CHIPS_IMAGE_WIDTH, CHIPS_IMAGE_HEIGHT),
																AtlasManager.instance.PrefetchNotificationIcon(chipIcon, true));
		
		float offset = 0.5f * (_Rect.height - TEXT_OFFSET_Y - 2 * TEXT_HEIGHT);
		float yItem2 = offset + TEXT_HEIGHT + TEXT_OFFSET_Y;
		float width = _Rect.width - TEXT_OFFSET_X - 34f - IMAGE_WIDTH;
		
		CreateGiftText(offset, width, Language.Format("NOTIFICATION_MESSAGE_CHIPS_COUNT", ((double)_EventArgs.Amount).ToDisplayCurrencyString()));
		CreateFromText(yItem2, width, Language.Format("NOTIFICATION_GIFT_USER", _EventArgs.Nick));
		
		CreateFriendAvatar(_Rect, _EventArgs.FromID, _EventArgs.Avatar);
	}
	
	void CreateGiftText(float _OffsetY, float _Width, string _Text)
	{
		UIText.Create(this, "giftText", new Rect(TEXT_OFFSET_X, _OffsetY, _Width, TEXT_HEIGHT), _Text, UIRender.GetStyle("news_feed_item_text_colored"));
	}
	
	void CreateFromText(float _OffsetY, float _Width, string _Text)
	{
		UIText.Create(this, "fromText", new Rect(TEXT_OFFSET_X, _OffsetY, _Width, TEXT_HEIGHT), _Text, UIRender.GetStyle("news_feed_item_text_small"));
	}
	
	void CreateCasinoAvatar(Rect _SuggestedRect)
	{
		var vip = Account.instance.Info.Vip;
		// The casino avatar uses ID 2 for VIP accounts and 1 otherwise, with an empty avatar
		// string.
		CreateFriendAvatar(_SuggestedRect, vip ? 2UL : 1UL, string.Empty);
	}
	
	void CreateFriendAvatar(Rect _SuggestedRect, ulong _FriendID, string _FriendAvatar)
	{
		// The avatar sits 17 in from the right edge, centred vertically; only ID and Avatar are
		// set on the PlayerInfo passed in.
		UINewsFeedUtility.CreateFriendAvatar(this, new Rect(_SuggestedRect.width - IMAGE_WIDTH - IMAGE_OFFSET, 0.5f * (_SuggestedRect.height - IMAGE_HEIGHT), IMAGE_WIDTH, IMAGE_HEIGHT),
		                                     new PlayerInfo() {ID = _FriendID, Avatar = _FriendAvatar});
	}
}
