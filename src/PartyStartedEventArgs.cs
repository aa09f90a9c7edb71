/*
 * A started notification for a party tournament: the titles, subtitle and icon are looked up by
 * the party's kind in the tournament manager on every read, and the notification counts as
 * viewable only when that lookup finds data.
 */
using System.Xml.Serialization;

/// <summary>
/// Started notification for a poker party; its texts and icon come from the party's data in the
/// tournament manager.
/// </summary>
public class PartyStartedEventArgs : TournamentStartedEventArgs<PartyInfo>
{
	public PartyStartedEventArgs() {}

	public PartyStartedEventArgs(bool _Offline, PartyInfo _Info) : base(_Offline, _Info) {}

	private PartyData Data { get { return TournamentManager.Instance.GetPartyData(Info.Type); } }

	public override bool HasValidView(UIContentStyle _Style)
	{
		// The title properties read Data without a null check, so a view is valid only when the
		// party's kind has data.
		return base.HasValidView(_Style) && Data != null;
	}

	[XmlIgnore]
	public override int HideTimeout { get { return RemoteConfig.HideTimeoutPartyNotification; } }
	[XmlIgnore]
	public override string LogStatID { get { return "party_started_notification"; } }
	[XmlIgnore]
	public override UIStyle Icon { get { return TournamentManager.Instance.GetPartyIcon(Info.Type, true); } }
	[XmlIgnore]
	public override string TableTitle { get { return Data.FullTitle.ToUpperInvariant(); } }
	[XmlIgnore]
	public override string TableSubtitle { get { return Data.ShortDescription; } }
	[XmlIgnore]
	public override string ModalTitle { get { return Data.ShortTitle; } }
}
