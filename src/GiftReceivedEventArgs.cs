/*
 * Announces a received gift with up to three presentations. A bonus gift shows as a modal dialog,
 * a non-bonus gift as a table popup, and any gift can show as a news-feed row. CreateView deletes
 * the event before anything else, so each request to show it, even one that draws nothing, removes
 * it. The shop item is looked up by GiftID on every access.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class GiftReceivedEventArgs : ServerEventArgs
{
	public GiftReceivedEventArgs()
	{
	}

	public GiftReceivedEventArgs(bool _Offline, string _GiftID, ulong _FromID, string _FromNick, string _Avatar, bool _Bonus) : base(_Offline)
	{
		this.GiftID = _GiftID;
		this.FromID = _FromID;
		this.FromNick = _FromNick;
		this.Avatar = _Avatar;
		this.Bonus = _Bonus;
	}

	public string GiftID { get; set; }

	public ulong FromID { get; set; }

	public string FromNick { get; set; }

	public string Avatar { get; set; }

	public bool Bonus { get; set; }

	public ShopItem ShopItem
	{
		get
		{
			return ShopManager.instance.GetItemByTypeID(this.GiftID);
		}
	}

	[XmlIgnore]
	public override int GroupId
	{
		get
		{
			return 0;
		}
	}

	[XmlIgnore]
	public override ServerEventType Type
	{
		get
		{
			return ServerEventType.Gifts;
		}
	}

	public override bool HasValidView(UIContentStyle _Style)
	{
		// All styles need a shop item. Modal is valid only for bonus gifts, Table only for
		// non-bonus gifts, and NewsFeed for both. For example, a bonus gift asked for the Table
		// style returns false.
		return this.ShopItem != null && ((_Style == UIContentStyle.Modal && this.Bonus) || (_Style == UIContentStyle.NewsFeed || (_Style == UIContentStyle.Table && !this.Bonus)));
	}

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style, int _Index)
	{
		// Runs before the validity check, so an invalid style still deletes the event.
		this.DeleteEvent(null);
		if (!this.HasValidView(_Style))
		{
			return null;
		}
		ShopItem shopItem = this.ShopItem;
		// ShopItem queries the shop again on this access, so the result is checked for null before
		// use.
		if (shopItem == null)
		{
			return null;
		}
		switch (_Style)
		{
		case UIContentStyle.NewsFeed:
			return UIGiftReceivedNewsFeedView.Create(_Group, "gift", _Rect, this);

		case UIContentStyle.Modal:
			if (this.Bonus)
			{
				// Property items show a generic gift text instead of the item's own description.
				return UIDialogNotification.Instantiate(UIDialogNotificationContent.BannerColor.Red, Language.Get("NOTIFICATION_GIFT_CASINO", false, null).ToUpperInvariant(), null, UIDialogNotificationContent.CreateInnerFrame(AtlasManager.instance.PrefetchStoreItemIcon(shopItem.Icon, false), shopItem.IsProperty, new UISize(128f, 128f), null), UIDialogNotificationContent.CreateTexts(shopItem.Name, (!shopItem.IsProperty) ? shopItem.Descr : Language.Get("NOTIFICATION_GIFT_TEXT", false, null), true), (Action _Close) => new UIContentButton[]
				{
					new UIContentButton
					{
						Text = Language.Get("GENERAL_OK", false, null).ToUpperInvariant(),
						Type = UIContentButton.ButtonType.PositiveRadial
					}
				}, UIDialog.BehaviourType.HideIfHidden, null, null, null, null, null);
			}
			// A non-bonus gift asked for the Modal style falls through to null.
			break;

		case UIContentStyle.Table:
		{
			if (!this.Bonus)
			{
				PopupNotificationConfig notification = new PopupNotificationConfig
				{
					EventType = this.Type,
					Action = delegate
					{
						// Tapping the popup opens the news feed filtered to gift events.
						MenuSignals.Instantiate(UISignals.PageType.NewsFeed, Account.instance.Info, true, false, ServerEventType.Gifts);
					},
					BackgroundStyle = PopupNotificationConfig.DefaultStyle,
					ImageType = PopupNotificationConfig.IconType.ROUNDED_ICON,
					Icon = AtlasManager.instance.PrefetchStoreItemIcon(shopItem.Icon, false),
					NameText = Language.Format("NOTIFICATION_GIFT_USER_SHORT", new object[]
					{
						this.FromNick
					}),
					SecondaryText = shopItem.Name,
					NameTextStyle = PopupNotificationConfig.NameTextStyleLeft,
					SecondaryTextStyle = PopupNotificationConfig.SecondaryTextStyleLeftGray,
					PlayerInfo = new PlayerInfo
					{
						ID = this.FromID,
						Nick = this.FromNick,
						Avatar = this.Avatar
					}
				};
				return UIPopupNotification.Create(_Group, "gift_recieved_notification", _Rect, notification);
			}
			break;
		}
		}
		return null;
	}
}
