/*
 * Sends SETNICK with the URL-escaped nickname. On success it passes the caller's unescaped
 * nickname back.
 */
using System;
using UnityEngine;


namespace Network.Packets
{
	public class SetNick : Packet
	{
		public SetNick (string _Nick, Action<string> _Success, Action<string> _Failed, Action _Cancel) :
			base (String.Format ("SETNICK -n{0}", WWW.EscapeURL (_Nick)),
			      null, _Failed, _Cancel, true) {
			Success = () => {
				if (_Success != null) {
					_Success (_Nick);
				}
			};
		}
	}
}
