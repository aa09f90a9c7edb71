/*
 * Sends SETSTATUS with the URL-escaped status. On success it passes the caller's original
 * unescaped text to the success callback.
 */
using System;
using UnityEngine;


namespace Network.Packets
{
	public class SetStatus : Packet
	{
		public static int MaxLength = 40;

		public SetStatus (string _Status, Action<string> _Success, Action<string> _Failed, Action _Cancel) :
			base (String.Format ("SETSTATUS -s{0}", WWW.EscapeURL (_Status)),
			      null, _Failed, _Cancel, true) {
			Success = () => {
				if (_Success != null) {
					_Success (_Status);
				}
			};
		}
	}
}
