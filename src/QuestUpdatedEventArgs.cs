/*
 * Reports a daily-quest update as a server event. It counts as unread once the quest is done and
 * unclaimed. Its only view is a table popup for a completed, unclaimed quest, which opens the news
 * feed filtered to daily quests.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class QuestUpdatedEventArgs : ServerEventArgs
{
	public QuestUpdatedEventArgs()
	{
	}

	public QuestUpdatedEventArgs(bool _Offline, QuestInfo _Quest) : base(_Offline)
	{
		this.Quest = _Quest;
		// Claimed is copied at construction; IsUnread reads this copy, while CreateView reads
		// Quest.Claimed live.
		this.Claimed = this.Quest.Claimed;
	}

	public QuestInfo Quest { get; set; }

	public bool Claimed { get; set; }

	public override bool IsUnread
	{
		get
		{
			// Unread when the quest is missing or done and not yet claimed. For example, Done true
			// and Claimed false gives unread; Claimed true gives read.
			return (this.Quest == null || this.Quest.Done) && !this.Claimed;
		}
	}

	[XmlIgnore]
	public override ServerEventType Type
	{
		get
		{
			return ServerEventType.DailyQuests;
		}
	}

	public override bool HasValidView(UIContentStyle _Style)
	{
		return _Style == UIContentStyle.Table;
	}

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style, int _Index)
	{
		// Expects a non-null Quest, because the condition reads Quest.Claimed and Quest.Done
		// directly.
		if (_Style == UIContentStyle.Table && !this.Quest.Claimed && this.Quest.Done)
		{
			PopupNotificationConfig notification = new PopupNotificationConfig
			{
				EventType = this.Type,
				Action = delegate
				{
					MenuSignals.Instantiate(UISignals.PageType.NewsFeed, null, true, false, ServerEventType.DailyQuests);
				},
				BackgroundStyle = PopupNotificationConfig.BlueStyle,
				Icon = UIRender.GetStyle("news_feed_table_notification_quests"),
				NameText = Language.Get("NOTIFICATION_MESSAGE_QUEST_COMPLETED", false, null).ToUpperInvariant(),
				ResultText = Language.Get("DAILY_QUESTS_DIALOG_BUTTON_CLAIM_REWARD", false, null).ToUpperInvariant()
			};
			return UIPopupNotification.Create(_Group, "notification", _Rect, notification);
		}
		return null;
	}
}
