using System.Xml.Serialization;

/// <summary>
/// A local notice of the multi-table tournament: it carries no data of its own.
/// </summary>
public class MTTInviteToTableEventArgs : ServerEventArgs
{
	public MTTInviteToTableEventArgs()
	{
	}

	[XmlIgnore]
	public override ServerEventType Type
	{
		get { return ServerEventType.MTT; }
	}
}
