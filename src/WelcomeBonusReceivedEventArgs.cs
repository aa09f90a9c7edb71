using System.Xml.Serialization;

/// <summary>
/// The welcome bonus became claimable; its record in the history keeps it from being announced
/// twice.
/// </summary>
public class WelcomeBonusReceivedEventArgs : LocalEventArgs
{
	public WelcomeBonusReceivedEventArgs() : base(false)
	{
	}

	[XmlIgnore]
	public override ServerEventType Type
	{
		get { return ServerEventType.WelcomeBonus; }
	}
}
