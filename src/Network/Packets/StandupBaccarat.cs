/*
 * Sends BACCARAT_STANDUP for a table id and passes every callback straight to the base packet.
 */
using System;

namespace Network.Packets
{
	public class StandupBaccarat : Packet
	{
		public StandupBaccarat(ulong _TableID, Action _Success, Action<string> _Failed, Action _Cancel)
			: base(string.Format("BACCARAT_STANDUP -d{0}", _TableID), _Success, _Failed, _Cancel, true)
		{
		}
	}

}
