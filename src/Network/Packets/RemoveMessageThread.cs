/*
 * Builds the REMOVEMESSAGETHREAD command with the thread ID after -t.
 */
using System;


namespace Network.Packets
{
	public class RemoveMessageThread : Packet
	{
		public RemoveMessageThread (ulong _ID) : base (String.Format ("REMOVEMESSAGETHREAD -t{0}", _ID), true) { }
	}
}
