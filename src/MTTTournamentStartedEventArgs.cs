/*
 * Fills the generic tournament-started notification with its multi-table parts: a hide timeout
 * from the remote config, a statistics ID, a notification icon fetched from the atlas manager on
 * each read, and localized titles, with the table title upper-cased using the invariant culture.
 */
using System.Xml.Serialization;

/// <summary>
/// Started notification for a multi-table tournament; by default it stays until tapped.
/// </summary>
public class MTTTournamentStartedEventArgs : TournamentStartedEventArgs<MTTTournamentInfo>
{
	public MTTTournamentStartedEventArgs() {}

	public MTTTournamentStartedEventArgs(bool _Offline, MTTTournamentInfo _Info) : base(_Offline, _Info) {}

	/// <summary>
	/// Each override is computed on every read, so XmlIgnore keeps it out of XML serialization.
	/// </summary>
	[XmlIgnore]
	public override int HideTimeout { get { return RemoteConfig.HideTimeoutMTTNotification; } }
	[XmlIgnore]
	public override string LogStatID { get { return "mtt_tournament_started_notification"; } }
	[XmlIgnore]
	public override UIStyle Icon { get { return AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_mtt", true); } }
	[XmlIgnore]
	public override string TableTitle { get { return Language.Get("TOURNAMENTS_MTT_TITLE").ToUpperInvariant(); } }
	[XmlIgnore]
	public override string TableSubtitle { get { return Language.Get("TOURNAMENTS_MTT_DESCRIPTION_SHORT"); } }
	[XmlIgnore]
	public override string ModalTitle { get { return Language.Get("TOURNAMENT_MTT_STARTING"); } }
}
