/*
 * Holds a chips gift received from another player and builds its on-screen view. The properties
 * are public with setters and the class has a parameterless constructor, so XmlSerializer can
 * round-trip it; the [XmlIgnore] overrides are computed and never stored. CreateView deletes the
 * event first, then builds a news-feed gift item or a table popup, depending on the style.
 */
using System;

using UnityEngine;
using System.Xml.Serialization;

public class ChipsGiftedEventArgs : ServerEventArgs
{
	public string Nick { get; set; }
	public ulong FromID { get; set; }
	public long Amount { get; set; }
	public string Comment { get; set; }
	public string Avatar { get; set; }
	public int Level { get; set; }
	public long FromAmount { get; set; }

	[XmlIgnore]
	public override ServerEventType Type { get { return ServerEventType.Gifts; } }

	[XmlIgnore]
	public override int GroupId { get { return 0; } } // Important

	public ChipsGiftedEventArgs() { }
	public ChipsGiftedEventArgs(bool _Offline, DateTime _Date, ulong _EventID, string _Nick, ulong _FromID, long _Amount, string _Comment, string _Avatar, int _Level, long _FromAmount)
		: base(_Offline, _Date, _EventID)
	{
		Nick = _Nick;
		FromID = _FromID;
		Amount = _Amount;
		Comment = _Comment;
		Avatar = _Avatar;
		Level = _Level;
		FromAmount = _FromAmount;
	}

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style, int _Index)
	{
		// The event is deleted before the style is checked, so this happens even when no view is
		// returned.
		DeleteEvent();
		if (_Style == UIContentStyle.NewsFeed)
		{
			return UIGiftReceivedNewsFeedView.Create(_Group, "gift", _Rect, this);
		}
		else if (_Style == UIContentStyle.Table)
		{
			// In table style a compact popup shows the sender's nick and the full amount, with
			// thousand separators. Its action opens the news-feed page filtered to gifts.
			return UIPopupNotification.Create(_Group, "chips_gifted_notification", _Rect, new PopupNotificationConfig
			{
				EventType = Type,
				Action = () => MenuSignals.Instantiate(UISignals.PageType.NewsFeed, Account.instance.Info, true, false, ServerEventType.Gifts),
				BackgroundStyle = PopupNotificationConfig.DefaultStyle,
				ImageType = PopupNotificationConfig.IconType.ROUNDED_ICON,
				Icon = UIRender.GetStyle("dialog_chips_received_icon"),
				NameText = Language.Format("NOTIFICATION_GIFT_USER_SHORT", Nick),
				SecondaryText = Language.Format("NOTIFICATION_MESSAGE_CHIPS_COUNT", Utility.ToDisplayCurrencyString(Amount, useShortForm: false, isLong: false, separated: true, showThousandSeparators: true, isPoints: false)),
				NameTextStyle = PopupNotificationConfig.NameTextStyleLeft,
				SecondaryTextStyle = PopupNotificationConfig.SecondaryTextStyleLeftGray,
				PlayerInfo = new PlayerInfo { ID = FromID, Nick = Nick, Avatar = Avatar }
			});
		}

		// Every other style returns null, after the event has already been deleted.
		return null;
	}
}
