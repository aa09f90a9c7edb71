/*
 * Server event for a new daily quests day, holding when the next update is due. It renders only in
 * the Table style as a blue popup notification whose action opens the news feed on its daily
 * quests section.
 */
using System;
using System.Xml.Serialization;

using UnityEngine;

using NewsFeed;


public class QuestsNewDayStartedEventArgs : ServerEventArgs
{
	public QuestsNewDayStartedEventArgs()
	{}

	public QuestsNewDayStartedEventArgs(DateTime _NextUpdate) : base(false)
	{
		NextUpdate	= _NextUpdate;
	}

	public DateTime		NextUpdate				{ get; set; }

	[XmlIgnore]
	public override ServerEventType Type		{ get { return ServerEventType.DailyQuests; } }

	public override bool HasValidView(UIContentStyle _Style)
	{
		return _Style == UIContentStyle.Table;
	}

	//----------------------------------------------------------------------------
	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style, int _IndexInList = 0)
	{
		if (!HasValidView(_Style))
			return null;

		// Unlike the marathon event, building this view does not call DeleteEvent.
		if (_Style == UIContentStyle.Table)
		{
			return UIPopupNotification.Create(
				 _Group
				,"notification"
				,_Rect
				,new PopupNotificationConfig()
				{
					EventType            = Type
					,Action              = OpenQuests
					,BackgroundStyle     = PopupNotificationConfig.BlueStyle
					,Icon                = UIRender.GetStyle("news_feed_table_notification_quests")
					,NameText			 = Language.Get("NEWS_FEED_NOTIFICATION_NEW_QUESTS").ToUpperInvariant()
				}
			);
		}

		return null;
	}

	void OpenQuests()
	{
		MenuSignals.Instantiate(UISignals.PageType.NewsFeed, null, true, false, ServerEventType.DailyQuests);
	}
}
