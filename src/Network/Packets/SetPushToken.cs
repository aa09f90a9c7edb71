/*
 * Registers a push token with SETPUSHTOKEN, inserting the token as -t and the remote type as -q.
 */
using System;


namespace Network.Packets
{
	public class SetPushToken : Packet
	{
		public SetPushToken (string _Token, int _RemoteType, Action _Success, Action<string> _Failed) :
			base (String.Format ("SETPUSHTOKEN -t{0} -q{1}", _Token, _RemoteType),
			      _Success, _Failed, null, true) { }
	}
}
