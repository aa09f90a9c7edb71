/*
 * Requests the transfer limit and reads the VALUE attribute of /R/P/LIMIT as a long for the
 * success callback. An OK reply without a LIMIT node is treated as malformed.
 */
using System;
using System.Xml.Linq;
using UnityEngine;

namespace Network.Packets
{
	public class GetTransferLimit : Packet
	{
		private long m_Limit;

		public GetTransferLimit(Action<long> _Success, Action<string> _Failed)
			: base("GETTRANSFERLIMIT", _Failure: _Failed, _ByPassWaitingQueue: true)
		{
			Success = delegate
			          {
				          if (_Success != null)
					          _Success(m_Limit);
			          };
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
					throw new Exception("Error in GETTRANSFERLIMIT response format: Cant find 'CODE' attribute in R node");

				// Error response
				if (_Code.Value == "ERROR")
					ErrorMSG = _RElement.GetStrAttr("MSG");
				// Success response
				else if (_Code.Value == "OK")
				{
					XElement _LimitNode = _Packet.SelectSingleElement("/R/P/LIMIT");
					// The throw sends control to the catch, so ErrorMSG gets the localized
					// invalid-format text and IsOK stays false instead of a zero limit being
					// reported.
					if (_LimitNode == null)
						throw new Exception("Error in GETTRANSFERLIMIT response format: Cant find 'LIMIT' attribute in P node");

					// Unlike the other numeric reads in these packets, this call passes no default
					// for VALUE.
					m_Limit = _LimitNode.GetLongAttr("VALUE");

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
