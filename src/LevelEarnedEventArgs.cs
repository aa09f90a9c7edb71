/*
 * Carries the reached level and turns it into a view for one of two styles. Each view request
 * deletes the event first, then builds a news feed entry through CreateNewsFeedView or a blue
 * table popup with the level's icon. Any other style still deletes the event but gets null. The
 * level number feeds the icon lookup and the localized level text in every form.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Level-up notice, shown in the news feed or as a table popup.
/// </summary>
public class LevelEarnedEventArgs : ServerEventArgs
{
	public LevelEarnedEventArgs()
	{
	}

	public LevelEarnedEventArgs(bool _Offline, int _Level) : base(_Offline)
	{
		this.Level = _Level;
	}

	public int Level { get; set; }

	[XmlIgnore]
	public override ServerEventType Type
	{
		get
		{
			return ServerEventType.Level;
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

	public override bool HasValidView(UIContentStyle _Style)
	{
		return _Style == UIContentStyle.NewsFeed || _Style == UIContentStyle.Table;
	}

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style, int _Index)
	{
		// Deleted on the first view request, so each level-up is announced once.
		this.DeleteEvent(null);
		if (_Style == UIContentStyle.NewsFeed)
		{
			return this.CreateNewsFeedView(_Group, _Rect, _Index);
		}
		// Reached only for non-news-feed styles, after the deletion above, so an unsupported style
		// still consumes the event.
		if (_Style != UIContentStyle.Table)
		{
			return null;
		}
		PopupNotificationConfig notification = new PopupNotificationConfig
		{
			EventType = this.Type,
			Action = delegate
			{
				// Tapping the popup opens the news feed page with the Level event type passed
				// along.
				MenuSignals.Instantiate(UISignals.PageType.NewsFeed, null, true, false, ServerEventType.Level);
			},
			BackgroundStyle = PopupNotificationConfig.BlueStyle,
			Icon = LevelUtils.GetLevelIcon(this.Level),
			NameText = Language.Get("MESSAGES_EVENT_LEVEL_EARNED_TITLE", false, null).ToUpperInvariant()
		};
		return UIPopupNotification.Create(_Group, "notification", _Rect, notification);
	}

	private UINode CreateNewsFeedView(UINode _Group, Rect _SuggestedRect, int _IndexInList)
	{
		// Only the first entry in the list gets the full view with icon and congratulations; the
		// rest use the compact one-line form.
		if (_IndexInList == 0)
		{
			return UINewsFeedUtility.CreateNewsFeedView(_Group, _SuggestedRect, LevelUtils.GetLevelIcon(this.Level), new Action<UINode>(delegate(UINode _Content)
			{
				// The congratulations line sits at y 26 and is 28 high. The small level line
				// starts 2 below it, at 26+28+2=56.
				UIText congratulationsText = UIText.Create(_Content, "text", new Rect(0f, 26f, _Content.RectInLCS.width, 28f), Language.Get("NOTIFICATION_CONGRATULATIONS", false, null), UIRender.GetStyle("news_feed_item_text_colored"), false, null);
				UIText.Create(_Content, "text_small", new Rect(0f, congratulationsText.Rect.yMax + 2f, _Content.RectInLCS.width, 24f), Language.Format("NOTIFICATION_MESSAGE_LEVEL_EARNED_TEXT", new object[]
				{
					this.Level
				}), UIRender.GetStyle("news_feed_item_text_small"), false, null);
			}), null, null, null, NotificationButtonStyle.GREEN);
		}
		// The compact form shows the same level text together with the event's date.
		return UINewsFeedUtility.CreateSmallView(_Group, _SuggestedRect, Language.Format("NOTIFICATION_MESSAGE_LEVEL_EARNED_TEXT", new object[]
		{
			this.Level
		}), this.Date);
	}
}
