/*
 * Requests all message threads and parses each MSGTHREADS/MSGTHREAD node into a MessageThread
 * array. The named arguments set only the failure callback and the waiting-queue bypass, leaving
 * the other base parameters at their defaults.
 */
using System;
using System.Xml.Linq;
using UnityEngine;

namespace Network.Packets
{
	public class GetMessageThreads : Packet
	{
		private MessageThread[] m_Threads;

		public GetMessageThreads(Action<MessageThread[]> _Success, Action<string> _Failed)
			: base("GETMESSAGETHREADS", _Failure: _Failed, _ByPassWaitingQueue: true)
		{
			Success = delegate
			          {
				          if (_Success != null)
					          _Success(m_Threads);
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
					throw new Exception("Error in GETMESSAGETHREADS response format: Cant find 'CODE' attribute in R node");

				// Error response
				if (_Code.Value == "ERROR")
					ErrorMSG = _RElement.GetStrAttr("MSG");
				// Success response
				else if (_Code.Value == "OK")
				{
					// IsOK is set only if ParseAll returns without throwing; otherwise the catch
					// logs the exception and sets ErrorMSG.
					m_Threads = MessageThread.ParseAll(_Packet.SelectElements("/R/P/MSGTHREADS/MSGTHREAD"));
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
