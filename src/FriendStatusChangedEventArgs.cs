using System;

/// <summary>
/// A friend went online or offline; GameID is the app the friend is in.
/// </summary>
public class FriendStatusChangedEventArgs : EventArgs
{
	public FriendStatusChangedEventArgs(ulong _ID, bool _Online, GameID _GameID)
	{
		ID = _ID;
		Online = _Online;
		GameID = _GameID;
	}

	public ulong ID { get; private set; }

	public bool Online { get; private set; }

	public GameID GameID { get; private set; }
}
