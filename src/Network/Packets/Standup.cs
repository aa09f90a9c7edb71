/*
 * Sends ROULETTE_STANDUP for the given table ID and forwards all callbacks to the base packet.
 */
using System;


namespace Network.Packets
{
	public class Standup : Packet {
		public Standup (ulong _TableID, Action _Success, Action<string> _Failed, Action _Cancel) :
			base (String.Format ("ROULETTE_STANDUP -d{0}", _TableID),
			      _Success, _Failed, _Cancel, true) { }
	}
}
