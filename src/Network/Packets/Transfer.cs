/*
 * Sends TRANSFER with the recipient player ID as -u and the amount as -m.
 */
using System;


namespace Network.Packets
{
	public class Transfer : Packet {
		public Transfer (ulong _PlayerID, long _Amount, Action _Success, Action<string> _Failed, Action _Cancel) :
			base (String.Format ("TRANSFER -u{0} -m{1}", _PlayerID, _Amount),
			      _Success, _Failed, _Cancel, true) { }
	}
}
