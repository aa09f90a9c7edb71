using System;
using System.Xml.Serialization;

/// <summary>
/// The server paid the player a bonus campaign's reward; the notice goes to the bonuses group of
/// the news feed.
/// </summary>
public class CampRewardEventArgs : ServerEventArgs
{
	public CampRewardEventArgs()
	{
	}

	public CampRewardEventArgs(bool _Offline, DateTime _Date, ulong _ID) : base(_Offline, _Date, _ID)
	{
	}

	[XmlIgnore]
	public override ServerEventType Type
	{
		get { return ServerEventType.Bonuses; }
	}
}
