/*
 * Gives the boost tournament's version of a started notification: how long it shows comes from the
 * remote config, and it has its own statistics ID, atlas icon and localized title and texts, with
 * the table title in upper case.
 */
using System.Xml.Serialization;

/// <summary>
/// Started notification for a boost tournament.
/// </summary>
public class BoostTournamentStartedEventArgs : TournamentStartedEventArgs<BoostTournamentInfo>
{
	/// <summary>
	/// XmlSerializer needs a public parameterless constructor to rebuild the notification.
	/// </summary>
	public BoostTournamentStartedEventArgs() {}

	public BoostTournamentStartedEventArgs(bool _Offline, BoostTournamentInfo _Info) : base(_Offline, _Info) {}

	/// <summary>
	/// XmlIgnore keeps these computed values out of the serialized notification, so they are read
	/// again from config and language each time.
	/// </summary>
	[XmlIgnore]
	public override int HideTimeout { get { return RemoteConfig.HideTimeoutBoostNotification; } }
	[XmlIgnore]
	public override string LogStatID { get { return "boost_tournament_started_notification"; } }
	[XmlIgnore]
	public override UIStyle Icon { get { return AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_boost", true); } }
	[XmlIgnore]
	public override string TableTitle { get { return Language.Get("TOURNAMENTS_BOOST_TITLE").ToUpperInvariant(); } }
	[XmlIgnore]
	public override string TableSubtitle { get { return Language.Get("TOURNAMENTS_BOOST_DESCRIPTION_SHORT"); } }
	[XmlIgnore]
	public override string ModalTitle { get { return Language.Get("TOURNAMENTS_BOOST_CAPTION"); } }
}
