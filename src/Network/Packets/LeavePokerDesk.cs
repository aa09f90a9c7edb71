/*
 * Sends LEAVEDESK for a desk and runs the given callback on success.
 */
using System;

namespace Network.Packets
{
	public class LeavePokerDesk : Packet
	{
		public LeavePokerDesk(ulong _DeskId, Action _Success)
			: base("LEAVEDESK -d{0}".Fmt(_DeskId), true, true)
		{
			Success = _Success;
		}
	}
}
