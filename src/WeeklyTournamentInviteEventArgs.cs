/*
 * Supplies the weekly-tournament details for a tournament invite event. These are localized invite
 * texts, the weekly schedule from TournamentManager, and a cup icon taken from that schedule's
 * current entry. Playing the invite opens UIDialogSitnGo for poker.
 */
using System.Xml.Serialization;

using UnityEngine;

public class WeeklyTournamentInviteEventArgs : TournamentInviteEventArgs<WeeklyTournamentInfo>
{
	[XmlIgnore] protected override string InviteText { get { return Language.Get("NOTIFICATION_MESSAGE_INVITE_WEEKLY_TOURNAMENT"); } }
	[XmlIgnore] protected override string TableInviteText { get { return Language.Get("TABLE_MESSAGE_INVITE_WEEKLY_TOURNAMENT"); } }
	[XmlIgnore] protected override UIStyle Icon { get { return Schedule.Current.GetCupIcon(); } }
	[XmlIgnore] protected override TournamentSchedule<WeeklyTournamentInfo> Schedule { get { return TournamentManager.Instance.WeeklySchedule; } }


	/// <summary>
	/// XmlSerializer needs a public parameterless constructor to rebuild the event.
	/// </summary>
	public WeeklyTournamentInviteEventArgs()
	{
	}

	public WeeklyTournamentInviteEventArgs(PlayerInfo _PlayerInfo) : base(_PlayerInfo) {}

	[XmlIgnore] public override string LogStatID { get { return "weekly_tournament_invite_notification"; } }

	protected override void DoPlay()
	{
		UIDialogSitnGo.Instantiate(GameID.POKER);
	}
}
