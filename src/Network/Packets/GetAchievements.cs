/*
 * Requests the achievement list for one player ID and parses the reply into an Achievement array.
 * The constructor wraps the caller's callback in a closure that reads m_Achieves, which
 * ResponseParser fills once CODE is "OK".
 */
using System;
using System.Xml.Linq;
using UnityEngine;

namespace Network.Packets
{
	public class GetAchievements : Packet
	{
		private Achievement[] m_Achieves;

		public GetAchievements(ulong _ID, Action<Achievement[]> _Success, Action<string> _Failed)
			: base(
				string.Format(
					"GETACHIEVEMENTS -p{0}",
					_ID),
				_Failure: _Failed, _ByPassWaitingQueue: true)
		{
			Success = delegate
			          {
				          if (_Success != null)
					          _Success(m_Achieves);
			          };
		}

		public override void ResponseParser(XContainer _Packet)
		{
			try
			{
				XElement _RElement = _Packet.SelectSingleElement("/R/R");
				// A reply without an /R/R node returns quietly, leaving IsOK false and ErrorMSG
				// unchanged.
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
					m_Achieves = Achievement.ParseAll(_Packet.SelectElements("/R/P/ACHIEVEMENTS/ACHIEVEMENT"));
					// IsOK is set only after parsing returns, so a parse exception leaves it false
					// and only the catch's ErrorMSG describes the outcome.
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
