/*
 * Sends GETSTRANGERS with _Count as the -n argument and parses the OK reply's STRANGERS/BDY nodes
 * into PlayerInfo entries. The constructor wraps the caller's callback so it receives m_Strangers
 * as filled by ResponseParser. A reply without an /R/R node is ignored. A missing CODE or a parse
 * failure is logged and replaced by a localized format error.
 */
using System;
using System.Xml.Linq;
using UnityEngine;

namespace Network.Packets
{
	public class GetStrangers : Packet
	{
		private PlayerInfo[] m_Strangers;

		/// <summary>
		/// Asks for 9 strangers unless the caller passes another _Count.
		/// </summary>
		public GetStrangers(Action<PlayerInfo[]> _Success, Action<string> _Failed, int _Count = 9)
			: base(
				string.Format(
					"GETSTRANGERS -n{0}",
					_Count),
				_Failure: _Failed, _ByPassWaitingQueue: true)
		{
			// The callback is skipped when _Success is null, and m_Strangers stays null unless an
			// OK reply was parsed.
			Success = delegate
			          {
				          if (_Success != null)
					          _Success(m_Strangers);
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
					throw new Exception("Error in GETSTRANGERS response format: Cant find 'CODE' attribute in R node");

				// Error response
				if (_Code.Value == "ERROR")
					ErrorMSG = _RElement.GetStrAttr("MSG");
				// Success response
				else if (_Code.Value == "OK")
				{
					// Strangers use the same BDY node shape as the buddy list.
					m_Strangers = PlayerInfo.ParseAll(_Packet.SelectElements("/R/P/STRANGERS/BDY"), GameID.INVALID);
					// This runs after ParseAll, so a parse exception leaves IsOK false.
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
