/*
 * Requests the daily quests and the wait before their next update, and delivers both to the
 * success callback. The same parameterless callback serves for both failure and cancellation, so a
 * caller cannot tell the two apart.
 */
using System;
using System.Xml.Linq;
using UnityEngine;

namespace Network.Packets
{
	public class GetQuests : Packet
	{
		private QuestInfo[] m_Quests;

		private long m_Timeout;

		public GetQuests(Action<QuestInfo[], long> _Success, Action _Failed)
			: base("GETQUESTS", true, false)
		{
			Success = delegate
					  {
						  if (_Success != null)
							  _Success(m_Quests, m_Timeout);
					  };

			Failed = _Failed;
			Cancel = _Failed;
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
					throw new Exception("Error in GETACHIEVEMENTS response format: Cant find 'CODE' attribute in R node");

				// Error response
				if (_Code.Value == "ERROR")
					ErrorMSG = _RElement.GetStrAttr("MSG");
				// Success response
				else if (_Code.Value == "OK")
				{
					XElement _QuestsElement = _Packet.SelectSingleElement("/R/P/DAILY_QUESTS");
					// When the attribute is absent, m_Timeout falls back to 300000, which is five
					// minutes if read as milliseconds.
					m_Timeout = _QuestsElement.GetLongAttr("MILLIS_TILL_UPDATE", 300000);

					// QUEST children are read from the same DAILY_QUESTS element that supplied the
					// timeout.
					m_Quests = QuestInfo.ParseAll(_QuestsElement.SelectElements("QUEST"));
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
