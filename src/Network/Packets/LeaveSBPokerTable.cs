using System;

namespace Network.Packets
{
	/// <summary>
	/// Leaves a SB poker desk; it expects no reply and Success runs when the request is done.
	/// </summary>
	public class LeaveSBPokerTable : Packet
	{
		public LeaveSBPokerTable(ulong _TableID, Action _Success)
			: base("SBP_LEAVE -d{0}".Fmt(_TableID), true, true)
		{
			Success = _Success;
		}
	}
}
