/*
 * Carries the player who accepted this player's friendship request as a server event, always
 * reported under the Friends event type.
 */
using System;
using System.Xml.Serialization;

/// <summary>
/// A player accepted this player's friendship request.
/// </summary>
public class AcceptedAsBuddyEventArgs : ServerEventArgs
{
	public AcceptedAsBuddyEventArgs()
	{
	}

	public AcceptedAsBuddyEventArgs(bool _Offline, DateTime _Date, ulong _ID, PlayerInfo _Player) : base(_Offline, _Date, _ID)
	{
		Player = _Player;
	}

	public PlayerInfo Player { get; set; }

	/// <summary>
	/// The type comes from the class itself, so XML serialization skips it.
	/// </summary>
	[XmlIgnore]
	public override ServerEventType Type
	{
		get { return ServerEventType.Friends; }
	}
}
