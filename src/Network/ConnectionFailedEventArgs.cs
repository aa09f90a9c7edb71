/*
 * Event payload carrying the text reason a connection attempt failed.
 */
namespace Network
{

	public class ConnectionFailedEventArgs : EventArgs
	{
		public string Reason;
		public ConnectionFailedEventArgs(string _Reason)
		{
			Reason = _Reason;
		}
	}
}
