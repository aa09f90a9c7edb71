/*
 * Passes a server ID to reconnection handlers; it is set once in the constructor.
 */
using System;

public class ReconnectEventArgs : EventArgs
{
	public ReconnectEventArgs(string _ServerID)
	{
		this.ServerID = _ServerID;
	}

	public string ServerID { get; private set; }
}
