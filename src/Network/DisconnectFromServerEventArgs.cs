/// <summary>
/// Handler type and payload for server disconnects: a temporary flag plus a reason that defaults to
/// empty.
/// </summary>
public delegate void DisconnectedFromServerEventHandler(Network.DisconnectFromServerEventArgs _Args);

namespace Network
{
	public class DisconnectFromServerEventArgs : EventArgs
	{
		public bool Temporary;
		public string Reason;

		public DisconnectFromServerEventArgs(bool _Temporary, string _Reason="")
		{
			Temporary = _Temporary;
			Reason = _Reason;
		}
	};
}
