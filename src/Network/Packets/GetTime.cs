/*
 * Fetches the server time and measures the round trip of the request. OnSendPacket stamps the
 * local send time and ResponseParser stores the server's TIME value. The success closure then
 * reports the server time together with the seconds elapsed since sending.
 */
using System;
using System.Xml.Linq;
using UnityEngine;

namespace Network.Packets
{
	public class GetTime : Packet
	{
		private long m_ServerTime;

		private float m_PingTime;

		public GetTime(Action<long, float> _Complete, Action _Fail = null, Action _Cancel = null)
			: base("GETTIME", true, false)
		{
			Success = delegate
			          {
				          // The elapsed time is computed when the callback runs: sent at 10.00 s
				          // and completed at 10.25 s gives 0.25.
				          if (_Complete != null)
					          _Complete(m_ServerTime, Time.realtimeSinceStartup - m_PingTime);
			          };
			Failed = _Fail;
			Cancel = _Cancel;
		}

		public override void OnSendPacket()
		{
			base.OnSendPacket();
			// The stamp is taken after the base send hook. If this override did not run,
			// m_PingTime would stay 0 and the reported value would become the time since startup.
			m_PingTime = Time.realtimeSinceStartup;
		}

		public override void ResponseParser(XContainer _Packet)
		{
			try
			{
				XElement _RElement = _Packet.SelectSingleElement("/R/R");
				if (_RElement == null)
					return;

				XAttribute _Code = _RElement.Attribute("CODE");
				if (_Code == null)
					throw new Exception("Error in GETTIME response format: Cant find 'CODE' attribute in R node");

				// Error response
				if (_Code.Value == "ERROR")
					ErrorMSG = _RElement.GetStrAttr("MSG");
				// Success response
				else if (_Code.Value == "OK")
				{
					// A missing VALUE attribute yields a server time of 0.
					m_ServerTime = _Packet.SelectSingleElement("/R/P/TIME").GetLongAttr("VALUE", 0);
					IsOK = true;
				}
			}
			catch (Exception e)
			{
				Print.LogException(e);
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}
	}
}
