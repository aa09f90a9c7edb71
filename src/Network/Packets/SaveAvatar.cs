/*
 * Sends a bare SAVEAVATAR command and hands all three callbacks to the base packet.
 */
using System;


namespace Network.Packets
{
	public class SaveAvatar : Packet {
		public SaveAvatar (Action _Success, Action<string> _Failed, Action _Cancel) :
			base (String.Format ("SAVEAVATAR"),
			      _Success, _Failed, _Cancel, true) { }
	}
}
