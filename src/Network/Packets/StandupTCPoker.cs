/*
 * Builds the stand-up command for a table and passes all three callbacks straight to the base
 * packet.
 */
using System;

namespace Network.Packets
{
	public class StandupTCPoker : Packet
	{
		public StandupTCPoker(UInt64 _TableID,
							  Action _Success,
							  Action<string> _Failed,
							  Action _Cancel)
			: base(string.Format(
				"SP_STANDUP -d{0}",
				_TableID),
				_Success,
				_Failed,
				_Cancel,
				true)
		{
		}
	}
}
