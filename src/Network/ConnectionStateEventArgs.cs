/*
 * Payload pairing a connection state flag with a TableInfo array, both set only by the
 * constructor.
 */
namespace Network
{

	public class ConnectionStateEventArgs : EventArgs
	{
		public ConnectionStateEventArgs(bool _State, TableInfo[] _Tables)
		{
			State = _State;
			Tables = _Tables;
		}

		public bool State { get; private set; }
        public TableInfo[]  Tables { get; private set; }
	}
}
