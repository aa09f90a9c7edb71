/*
 * Passes an updated player profile to event handlers; it is set once in the constructor.
 */
using System;

public class ProfileUpdateEventsArgs : EventArgs
{
	public ProfileUpdateEventsArgs(PlayerInfo _Profile)
	{
		this.Profile = _Profile;
	}

	public PlayerInfo Profile { get; private set; }
}
