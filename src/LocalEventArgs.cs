/// <summary>
/// An event the client raises itself (a sale, a special offer, a completed bonus stage). It has
/// no server ID, so the news-feed history keeps any number of them, and deleting one never
/// reaches the server.
/// </summary>
public class LocalEventArgs : ServerEventArgs
{
	public LocalEventArgs()
	{
	}

	public LocalEventArgs(bool _Offline) : base(_Offline)
	{
	}
}
