using System;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// A local event raised by a tournament schedule when one of its tournaments starts (the schedule
/// builds it with (offline, info)). It shows as a slide-in at the table, which stays until tapped
/// when HideTimeout is 0, or as a modal notification; both open the tournaments page of the news
/// feed. Subclasses give the texts, icon, timeout and statistics ID of their kind of tournament.
/// </summary>
public abstract class TournamentStartedEventArgs<T> : ServerEventArgs where T : TournamentInfo
{
	protected TournamentStartedEventArgs()
	{
	}

	protected TournamentStartedEventArgs(bool _Offline, T _Info) : base(_Offline)
	{
		Info = _Info;
	}

	[XmlIgnore]
	public T Info { get; private set; }

	[XmlIgnore]
	public override ServerEventType Type
	{
		get { return ServerEventType.Tournaments; }
	}

	[XmlIgnore]
	public abstract int HideTimeout { get; }

	[XmlIgnore]
	public abstract string LogStatID { get; }

	[XmlIgnore]
	public abstract UIStyle Icon { get; }

	[XmlIgnore]
	public abstract string TableTitle { get; }

	[XmlIgnore]
	public abstract string TableSubtitle { get; }

	[XmlIgnore]
	public abstract string ModalTitle { get; }

	public override bool HasValidView(UIContentStyle _Style)
	{
		// A started event read back from storage has lost its tournament, and the tournament may
		// have finished before the event is shown.
		return Info != null && Info.IsActive && (_Style == UIContentStyle.Table || _Style == UIContentStyle.Modal);
	}

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style, int _IndexInList = 0)
	{
		if (!HasValidView(_Style))
		{
			return null;
		}

		if (_Style == UIContentStyle.Modal)
		{
			return UIDialogNotification.Instantiate(UIDialogNotificationContent.BannerColor.Red, ModalTitle.ToUpperInvariant(), null,
				UIDialogNotificationContent.CreateInnerFrame(Icon, false, new UISize(128f, 128f), null),
				UIDialogNotificationContent.CreateTexts(TableTitle, TableSubtitle, true),
				(Action _Close) => new UIContentButton[]
				{
					new UIContentButton
					{
						Text = Language.Get("NOTIFICATION_MESSAGE_PLAY").ToUpperInvariant(),
						Type = UIContentButton.ButtonType.PositiveRadial,
						Delegate = OpenTournaments
					}
				});
		}

		return UIPopupNotification.Create(_Group, "tournament_started_notification", _Rect, new PopupNotificationConfig
		{
			EventType = Type,
			Action = OpenTournaments,
			BackgroundStyle = PopupNotificationConfig.VioletStyle,
			Icon = Icon,
			NameText = TableTitle,
			SecondaryText = TableSubtitle,
			ResultText = Language.Get("NOTIFICATION_MESSAGE_PLAY").ToUpperInvariant(),
			Static = HideTimeout <= 0
		});
	}

	private void OpenTournaments()
	{
		StatisticManager.LogTournamentListOpen(LogStatID);

		MenuSignals.Instantiate(UISignals.PageType.NewsFeed, null, true, false, ServerEventType.Tournaments);
	}
}
