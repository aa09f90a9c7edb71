/*
 * Sends arbitrary command text and returns the whole response document as a string. Every parsed
 * reply is marked OK.
 */
using System;
using System.Xml.Linq;


namespace Network.Packets
{
	public class ServerCommand : Packet {
		public ServerCommand (string _Text, Action<string> _Result) :
			base (_Text, true, false) {
			Success = () => {
				if (_Result != null) {
					_Result (m_Result);
				}
			};
		}
		
		public override void ResponseParser (XContainer _Packet) {
			m_Result = _Packet.Document.ToString ();
			IsOK = true;
		}

		private string m_Result;
	}
}
