/*
 * Announces that a video or task offer is complete and that its reward is pending. A view exists
 * only in table style. Unlike the other events, this one does not call DeleteEvent and does not
 * override GroupId. The constructors pass false to the base constructor.
 */
using System;

using UnityEngine;
using System.Xml.Serialization;

public class OfferCompleteEventArgs : ServerEventArgs
{
	/// <summary>
	/// This is private, so XmlSerializer does not write it. It is set only through the constructor.
	/// </summary>
	private bool IsVideo { get; set; }

	[XmlIgnore]
	public override ServerEventType Type { get { return ServerEventType.Offers; } }

	public OfferCompleteEventArgs() : base(false) { }
	public OfferCompleteEventArgs(bool _IsVideo) : base(false)
	{
		IsVideo = _IsVideo;
	}

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style, int _Index)
	{
		// The video or task wording follows IsVideo; the icon is the same in both cases.
		if (_Style == UIContentStyle.Table)
		{
			return UIPopupNotification.Create(_Group, "offer_complete_notification", _Rect, new PopupNotificationConfig
			{
				EventType = Type,
				BackgroundStyle = PopupNotificationConfig.DefaultStyle,
				ImageType = PopupNotificationConfig.IconType.ROUNDED_ICON,
				Icon = UIRender.GetStyle("notification_video_offer"),
				NameText = IsVideo ? Language.Get("NOTIFICATION_VIDEO_OFFER_COMPLETE_UPPER") : Language.Get("NOTIFICATION_TASK_OFFER_COMPLETE_UPPER"),
				SecondaryText = Language.Get("NOTIFICATION_WAIT_FOR_REWARD_UPPER"),
				NameTextStyle = PopupNotificationConfig.NameTextStyleLeft,
				SecondaryTextStyle = PopupNotificationConfig.SecondaryTextStyleLeftGray
			});
		}

		// Any style other than Table returns null.
		return null;
	}
}
