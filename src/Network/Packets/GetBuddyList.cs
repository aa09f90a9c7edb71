/*
 * Requests the buddy list and parses each BLST/BDY node into a PlayerInfo. The caller's success,
 * failure and cancel callbacks are passed through, and success receives m_BuddyList as
 * ResponseParser left it.
 */
using System;
using System.Xml.Linq;
using UnityEngine;

namespace Network.Packets
{
	public class GetBuddyList : Packet
	{
		private PlayerInfo[] m_BuddyList;

		public GetBuddyList(Action<PlayerInfo[]> _Success, Action<string> _Failed, Action _Cancel)
			: base("GETBUDDYLIST", null, _Failed, _Cancel, true)
		{
			Success = delegate
			          {
				          if (_Success != null)
					          _Success(m_BuddyList);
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
				// A missing CODE attribute throws to the catch below, which logs it and replaces
				// ErrorMSG with the localized invalid-format text.
				if (_Code == null)
					throw new Exception("Error in GETBUDDYLIST response format: Cant find 'CODE' attribute in R node");

				// Error response
				if (_Code.Value == "ERROR")
					ErrorMSG = _RElement.GetStrAttr("MSG");
				// Success response
				else if (_Code.Value == "OK")
				{
					m_BuddyList = PlayerInfo.ParseAll(_Packet.SelectElements("/R/P/BLST/BDY"), GameID.INVALID);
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
