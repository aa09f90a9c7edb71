/*
 * Wraps a received chat Message as a server event; the message's date and the given ID go to the
 * base constructor. The only view is a table popup showing the sender and a shortened message
 * preview, which opens the messages page for Player when tapped.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class MessageReceiveEventArgs : ServerEventArgs
{
	public MessageReceiveEventArgs()
	{
	}

	public MessageReceiveEventArgs(bool _Offline, ulong _ID, Message _Message) : base(_Offline, _Message.Date, _ID)
	{
		this.Message = _Message;
	}

	[XmlIgnore]
	public override ServerEventType Type
	{
		get
		{
			return ServerEventType.Message;
		}
	}

	public Message Message { get; set; }

	public PlayerInfo Player { get; set; }

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style, int _Index)
	{
		// No popup is made while the messages UI is enabled, for deleted messages, or for messages
		// the account sent itself.
		if (UIMessages.Enabled)
		{
			return null;
		}
		if (this.Message.Deleted)
		{
			return null;
		}
		if (this.Message.PlayerID == Account.instance.ID)
		{
			return null;
		}
		if (_Style == UIContentStyle.Table)
		{
			UIStyle secondaryTextStyleLeftGray = PopupNotificationConfig.SecondaryTextStyleLeftGray;
			// Player is not set by the constructor, so it must be assigned before a Table view is
			// requested, because the popup reads Player.Nick.
			PopupNotificationConfig notification = new PopupNotificationConfig
			{
				EventType = this.Type,
				Action = delegate
				{
					MenuSignals.Instantiate(UISignals.PageType.Messages, this.Player, true, false, ServerEventType.None);
				},
				BackgroundStyle = PopupNotificationConfig.DefaultStyle,
				ImageType = PopupNotificationConfig.IconType.ROUNDED_AVATAR,
				PlayerInfo = this.Player,
				NameText = this.Player.Nick,
				NameTextStyle = PopupNotificationConfig.NameTextStyleLeft,
				SecondaryText = this.GetText(secondaryTextStyleLeftGray),
				SecondaryTextStyle = secondaryTextStyleLeftGray
			};
			return UIPopupNotification.Create(_Group, "message_recieved_notification", _Rect, notification);
		}
		return null;
	}

	private string GetText(UIStyle _Style)
	{
		// The empty check uses Message.Text, while the preview uses GetMessageText.
		if (this.Message == null || string.IsNullOrEmpty(this.Message.Text))
		{
			return string.Empty;
		}
		string messageText = this.Message.GetMessageText();
		// The width is capped at 30% of the viewport. For example, with a 1000-wide viewport, a
		// 500-wide text is limited to 300, while a 200-wide text keeps 200.
		float maxWidth = Mathf.Min(UICamera.viewPort.width * 0.3f, _Style.CalcScreenWidth(messageText));
		return Utility.ShortenString(messageText, 1, maxWidth, _Style);
	}
}
