using System;
using UnityEngine;

/// <summary>
/// The shared pieces of news-feed tiles: the standard tile (icon on the left, content built by the
/// caller, an optional button on the right and an optional reward row under the content), the
/// one-line small tile, a friend's avatar and info line, and the sizing of banner images and of
/// the parts laid over them.
/// </summary>
public static class UINewsFeedUtility
{
	#region Constants
	public const float TILE_HEIGHT = 120f;
	public const float ICON_OFFSET = 17f;
	public const float ICON_SIZE = 88f;
	public const float CONTENT_X = 122f;
	public const float CONTENT_HEIGHT = 100f;
	public const float REWARD_HEIGHT = 30f;
	public const float BUTTON_HEIGHT = 62f;
	public const float BUTTON_MARGIN = 11f;
	public const float SMALL_HEIGHT = 48f;

	/// <summary>
	/// The width banner images are drawn for; the news feed scales them to its own width.
	/// </summary>
	public const float BANNER_WIDTH = 1024f;
	#endregion

	#region Public methods
	/// <summary>
	/// Builds the standard tile under the group. _Content builds the texts in the content node
	/// (between the icon and the button). The button is shown when it has a text.
	/// </summary>
	public static UINode CreateNewsFeedView(UINode _Group, Rect _SuggestedRect, UIStyle _IconStyle, Action<UINode> _Content, string _ButtonText = null, Action _ButtonAction = null, RewardDescription _Arguments = null, NotificationButtonStyle NotificationButtonStyle = NotificationButtonStyle.GREEN)
	{
		bool hasReward = UIRewardNewsFeed.Describe(_Arguments).Count > 0;
		float height = Mathf.Max(_SuggestedRect.height, TILE_HEIGHT) + (hasReward ? REWARD_HEIGHT + 7f : 0f);

		UINode view = UINode.Create(_Group, "news_feed_view", new Rect(_SuggestedRect.x, _SuggestedRect.y, _SuggestedRect.width, height));

		if (_IconStyle != null)
		{
			Rect iconRect = new Rect(ICON_OFFSET, 0.5f * (TILE_HEIGHT - ICON_SIZE), ICON_SIZE, ICON_SIZE);
			// Icons fetched over the network go through the web image; atlas icons are plain.
			if (_IconStyle.StateNormal != null && _IconStyle.StateNormal.SpriteRequest != null)
				UIWebImage.Create(view, "icon", iconRect, _IconStyle, false);
			else
				UIImage.Create(view, "icon", iconRect, _IconStyle);
		}

		float right = _SuggestedRect.width;
		if (!string.IsNullOrEmpty(_ButtonText))
		{
			string text = _ButtonText.ToUpperInvariant();
			UIStyle style = GetButtonStyle(NotificationButtonStyle);
			// The button is 100 to 208 wide with 14 of padding, 11 from the right edge.
			float width = Mathf.Clamp(100f + style.CalcWidth(text), 100f, 208f) + 14f;
			right -= width + BUTTON_MARGIN;

			UIButton button = UIButton.Create(view, "button", new Rect(right, 0.5f * (TILE_HEIGHT - BUTTON_HEIGHT), width, BUTTON_HEIGHT), text, style, _ButtonAction);
			if (NotificationButtonStyle == NotificationButtonStyle.DISABLED)
			{
				button.IgnoreEvents = true;
			}
			right -= BUTTON_MARGIN;
		}

		UINode content = UINode.Create(view, "content", new Rect(CONTENT_X, 0.5f * (TILE_HEIGHT - CONTENT_HEIGHT), Mathf.Max(0f, right - CONTENT_X), CONTENT_HEIGHT));
		if (_Content != null)
		{
			_Content(content);
		}

		if (hasReward)
		{
			UIRewardNewsFeed.Create(view, "reward", new Rect(CONTENT_X, TILE_HEIGHT, 0f, REWARD_HEIGHT), _Arguments);
		}

		return view;
	}

	/// <summary>
	/// The one-line tile of an older event: its text and, on the right, the time of the event
	/// (the day when it was not today).
	/// </summary>
	public static UINode CreateSmallView(UINode _Group, Rect _SuggestedRect, string _Text, DateTime _Date)
	{
		UINode view = UINode.Create(_Group, "news_feed_small_view", new Rect(_SuggestedRect.x, _SuggestedRect.y, _SuggestedRect.width, SMALL_HEIGHT));

		const float dateWidth = 150f;
		UIText.Create(view, "text", new Rect(ICON_OFFSET, 0f, Mathf.Max(0f, _SuggestedRect.width - 2f * ICON_OFFSET - dateWidth), SMALL_HEIGHT), _Text, UIRender.GetStyle("news_feed_item_text_small"));
		UIText.Create(view, "time", new Rect(_SuggestedRect.width - ICON_OFFSET - dateWidth, 0f, dateWidth, SMALL_HEIGHT), FormatDate(_Date, DateTime.Now), UIRender.GetStyle("news_feed_item_time_ago"));

		return view;
	}

	/// <summary>
	/// The time of an event for the small tile: the time of day for an event of today, else its
	/// day.
	/// </summary>
	public static string FormatDate(DateTime _Date, DateTime _Now)
	{
		return _Date.ToString(_Date.Date == _Now.Date ? CultureManager.ShortTimePattern : CultureManager.ShortDatePattern);
	}

	public static UIPlayerAvatar2 CreateFriendAvatar(UINode _Group, Rect _Rect, PlayerInfo _Player)
	{
		return UIPlayerAvatar2.Create(_Group, "friend_avatar", _Rect, Color.white, _Player);
	}

	/// <summary>
	/// A friend's level badge followed by the place the friend lives in.
	/// </summary>
	public static UINode CreateFriendInfo(UINode _Group, Rect _Rect, PlayerInfo _Player)
	{
		UINode info = UINode.Create(_Group, "friend_info", _Rect);

		float size = _Rect.height;
		UIImage.Create(info, "level_icon", new Rect(0f, 0f, size, size), UIRender.GetStyle("news_feed_friend_level_icon"));
		UIPlayerLevel level = UIPlayerLevel.Create(info, "level", new Rect(size + 4f, 0f, 60f, size), _Player, UIRender.GetStyle("news_feed_friend_info"));

		string location = _Player.Location;
		if (!string.IsNullOrEmpty(location))
		{
			float x = level.Rect.xMax + 10f;
			UIText.Create(info, "location", new Rect(x, 0f, Mathf.Max(0f, _Rect.width - x), size), location, UIRender.GetStyle("news_feed_friend_info"));
		}

		return info;
	}

	/// <summary>
	/// The rect of a banner image scaled to the group's width, keeping the image's aspect.
	/// </summary>
	public static Rect CalculateBannerImageRect(UIStyle _ImageStyle, UINode _Group)
	{
		Vector2 size = GetImageSize(_ImageStyle);
		float width = _Group.RectInLCS.width;
		float height = size.x > 0f ? width * size.y / size.x : 0f;
		return new Rect(0f, 0f, width, height);
	}

	/// <summary>
	/// A rect given for a banner BANNER_WIDTH wide (size and top-left offset), scaled to the
	/// group's width.
	/// </summary>
	public static Rect CalculateRectAfterScaling(Vector2 _Size, Vector2 _Offset, UINode _Group)
	{
		float scale = _Group.RectInLCS.width / BANNER_WIDTH;
		return new Rect(_Offset.x * scale, _Offset.y * scale, _Size.x * scale, _Size.y * scale);
	}

	/// <summary>
	/// A button laid over a banner, placed and sized for a BANNER_WIDTH wide banner and scaled to
	/// the group's width.
	/// </summary>
	public static UIButton CreateBannerButton(UINode _Group, UINode _BannerNode, Vector2 _Size, Vector2 _Offset, string _Text, Action _Action)
	{
		return UIButton.Create(_BannerNode, "banner_button", CalculateRectAfterScaling(_Size, _Offset, _Group), _Text, UIRender.GetStyle("news_feed_banner_button"), _Action);
	}
	#endregion

	#region Private methods
	private static UIStyle GetButtonStyle(NotificationButtonStyle _Style)
	{
		switch (_Style)
		{
			case NotificationButtonStyle.BLUE:
				return UIRender.GetStyle("events_box_blue_button");
			case NotificationButtonStyle.DISABLED:
				return UIRender.GetStyle("events_box_disabled_button");
			default:
				return UIRender.GetStyle("events_box_accept_button");
		}
	}

	private static Vector2 GetImageSize(UIStyle _Style)
	{
		if (_Style == null)
		{
			return Vector2.zero;
		}
		UISize size = _Style.GetSpriteSize();
		return new Vector2(size.width, size.height);
	}
	#endregion
}
