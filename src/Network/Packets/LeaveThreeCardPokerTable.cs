using System;

namespace Network.Packets
{
	/// <summary>
	/// Leaves a three-card poker desk; it expects no reply and Success runs when the request is done.
	/// </summary>
	public class LeaveThreeCardPokerTable : Packet
	{
		public LeaveThreeCardPokerTable(ulong _TableID, Action _Success)
			: base("SP_LEAVE -d{0}".Fmt(_TableID), true, true)
		{
			Success = _Success;
		}
	}
}
