/*
 * Requests one message thread, optionally starting from a given message ID, and parses the
 * MSGTHREAD node into a MessageThread for the success callback.
 */
using System;
using System.Xml.Linq;
using UnityEngine;

namespace Network.Packets
{
	public class GetMessageThread : Packet
	{
		private MessageThread m_MessageThread;

		/// <summary>
		/// The -m argument is appended only when _LastMsgID has a value. Thread 12 with last ID 40
		/// gives "GETMESSAGETHREAD -t12 -m40", and a null last ID gives just "GETMESSAGETHREAD
		/// -t12". Unlike most packets here, it passes no waiting-queue bypass flag.
		/// </summary>
		public GetMessageThread(ulong _ThreadID, ulong? _LastMsgID, Action<MessageThread> _Success, Action<string> _Failed = null)
			: base(string.Format("GETMESSAGETHREAD -t{0}", _ThreadID) + (_LastMsgID.HasValue ? " -m" + _LastMsgID.Value : string.Empty), null, _Failed)
		{
			Success = delegate
			{
				if (_Success != null)
					_Success(m_MessageThread);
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
					throw new Exception("Error in GETMESSAGETHREAD response format: Cant find 'CODE' attribute in R node");

				// Error response
				if (_Code.Value == "ERROR")
					ErrorMSG = _RElement.GetStrAttr("MSG");
				// Success response
				else if (_Code.Value == "OK")
				{
					m_MessageThread = MessageThread.Parse(_Packet.SelectSingleElement("/R/P/MSGTHREAD"));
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
