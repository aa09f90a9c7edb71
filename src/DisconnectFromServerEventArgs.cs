/// <summary>
/// Server event raised on disconnection, carrying the reason string as given.
/// </summary>
public delegate void DisconnectedFromServerEventHandler(DisconnectFromServerEventArgs _Args);

public class DisconnectFromServerEventArgs : ServerEventArgs
{
	public string Reason { get; set; } // Disconnect reason

	public DisconnectFromServerEventArgs(string NewReason)
	{
		Reason = NewReason;
	}
}
