/// <summary>
/// A message the server sends to every player: a server message without a title.
/// </summary>
public class BroadcastEventArgs : ServerMessageEventArgs
{
	public BroadcastEventArgs()
	{
	}

	public BroadcastEventArgs(bool _Offline, string _Message) : base(_Offline, string.Empty, _Message, false)
	{
	}
}
