/*
 * Sends BACCARAT_LEAVE for one desk id and runs the given action on success.
 */
namespace Network.Packets
{
	using System;

	public class LeaveBaccaratDesk : Packet
	{
		public LeaveBaccaratDesk(ulong _DeskId, Action _Success)
			: base(string.Format("BACCARAT_LEAVE -d{0}", _DeskId), true, true)
		{
			this.Success = _Success;
		}
	}

}
