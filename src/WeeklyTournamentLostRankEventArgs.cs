/*
 * Shows a notification that the player lost a weekly tournament rank. CreateView picks the view by
 * style. The news feed gets a full card with a Play button at the first position and a one-line
 * uppercased summary with the date elsewhere, while the table style gets a popup. Both actions log
 * the list opening and show the sit-and-go tournament menu for poker. No view is built while
 * LostRank is null.
 */
using System.Xml.Serialization;
using UnityEngine;

public class WeeklyTournamentLostRankEventArgs : ServerEventArgs
{
	/// <summary>
	/// LostRank has a public setter and no XmlIgnore, so it is restored with the serialized event
	/// after this constructor runs.
	/// </summary>
	public WeeklyTournamentLostRankEventArgs()
	{
	}

	public WeeklyTournamentLostRankEventArgs(WeeklyTournamentRank _LostRank) : base(false)
	{
		this.LostRank = _LostRank;
	}

	public WeeklyTournamentRank LostRank { get; set; }

	[XmlIgnore]
	public override ServerEventType Type
	{
		get { return ServerEventType.Tournaments; }
	}

	[XmlIgnore]
	public override int GroupId
	{
		get { return (int)NewsFeed.GroupId.WeeklyStatistics; }
	}

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style, int _Index)
	{
		if (this.LostRank == null)
		{
			return null;
		}
		// Styles other than NewsFeed and Table produce no view.
		switch (_Style)
		{
			case UIContentStyle.NewsFeed:
				return this.CreateNewsFeedView(_Group, _Rect, _Index);
			case UIContentStyle.Table:
				return UIPopupNotification.Create(_Group, "weekly_tournament_lost_notification", _Rect, new PopupNotificationConfig
				{
					EventType = this.Type,
					Action = () =>
					                  {
					                      StatisticManager.LogTournamentListOpen("weekly_tournament_lost_notification");
					                      MenuTournaments.InstantiateMenuOrDialog(MenuTournaments.TableType.SITNGO, GameID.POKER);
					                  },
					BackgroundStyle = PopupNotificationConfig.DefaultStyle,
					ImageType = PopupNotificationConfig.IconType.ROUNDED_ICON,
					Icon = UIRender.GetStyle("notification_tournament_weekly_lost_rank"),
					NameText = Language.Get("NOTIFICATION_WEEKLY_TOURNAMENT_LOST_RANK")
				});
			default:
				return null;
		}
	}

	public override bool HasValidView(UIContentStyle _Style)
	{
		return true;
	}

	private UINode CreateNewsFeedView(UINode _Group, Rect _SuggestedRect, int _IndexInList)
	{
		if (this.LostRank == null)
		{
			return null;
		}
		// The top item gets the full card, and later items get the compact view. In both, the
		// rank's Number is formatted into the localized title, so rank 3 puts 3 into that text.
		if (_IndexInList == 0)
		{
			return UINewsFeedUtility.CreateNewsFeedView(_Group, _SuggestedRect, UIRender.GetStyle("notification_tournament_weekly_lost_rank"), delegate (UINode _Content)
			{
				UIText.Create(_Content, "text", _Content.RectInLCS, Language.Format("NOTIFICATION_WEEKLY_TOURNAMENT_LOST_RANK_TITLE", this.LostRank.Number), UIRender.GetStyle("news_feed_item_text_small"));
			}, Language.Get("NOTIFICATION_MESSAGE_PLAY"), delegate
			{
				StatisticManager.LogTournamentListOpen("weekly_tournament_lost_notification");
				MenuTournaments.InstantiateMenuOrDialog(MenuTournaments.TableType.SITNGO, GameID.POKER);
			}, null, NotificationButtonStyle.GREEN);
		}
		else
		{
			return UINewsFeedUtility.CreateSmallView(_Group, _SuggestedRect, Language.Format("NOTIFICATION_WEEKLY_TOURNAMENT_LOST_RANK_TITLE", this.LostRank.Number).ToUpperInvariant(), this.Date);
		}
	}
}
