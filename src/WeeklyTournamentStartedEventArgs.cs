/*
 * Fills in the weekly-tournament values for a tournament-started notification. These are the hide
 * timeout from remote config, a log id, the tournament's cup icon and title, and a localized
 * subtitle and modal title. Each is recomputed on every read and excluded from XML serialization.
 */
using System.Xml.Serialization;
using UnityEngine;

public class WeeklyTournamentStartedEventArgs : TournamentStartedEventArgs<WeeklyTournamentInfo>
{
	public WeeklyTournamentStartedEventArgs() {}

	public WeeklyTournamentStartedEventArgs(bool _Offline, WeeklyTournamentInfo _Info) : base(_Offline, _Info) {}

	[XmlIgnore]
	public override int HideTimeout { get { return RemoteConfig.HideTimeoutWeeklyNotification; } }
	[XmlIgnore]
	public override string LogStatID { get { return "weekly_tournament_started_notification"; } }
	[XmlIgnore]
	public override UIStyle Icon { get { return this.Info.GetCupIcon(); } }
	[XmlIgnore]
	public override string TableTitle { get { return this.Info.Title; } }
	[XmlIgnore]
	public override string TableSubtitle { get { return Language.Get("TOURNAMENTS_WEEKLY_TITLE"); } }
	[XmlIgnore]
	public override string ModalTitle { get { return Language.Get("NOTIFICATION_WEEKLY_TOURNAMENT_STARTED_TITLE"); } }
}
