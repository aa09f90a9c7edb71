using System;
using System.Xml.Serialization;

/// <summary>
/// The multi-table tournament the player registered for starts at StartTime (local time).
/// </summary>
public class MTTStartSoonEventArgs : ServerEventArgs
{
	public MTTStartSoonEventArgs()
	{
	}

	public MTTStartSoonEventArgs(DateTime _StartTime)
	{
		StartTime = _StartTime;
	}

	public DateTime StartTime { get; set; }

	[XmlIgnore]
	public override ServerEventType Type
	{
		get { return ServerEventType.MTT; }
	}
}
