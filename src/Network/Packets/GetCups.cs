/*
 * Requests the cup counts for one player ID and turns each CUP node into an entry of a dictionary
 * from ID to count. ParseAllCups does the conversion, and the success closure passes the resulting
 * m_Cups on.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

namespace Network.Packets
{
	public class GetCups : Packet
	{
		private Dictionary<int, int> m_Cups;

		public GetCups(ulong _ID, Action<Dictionary<int, int>> _Success, Action<string> _Failed = null, Action _Canceled = null)
			: base(
				string.Format(
					"GETCUPS -p{0}",
					_ID),
				null, _Failed, _Canceled, true)
		{
			Success = delegate
			          {
				          if (_Success != null)
					          _Success(m_Cups);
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
					throw new Exception("Error in GETACHIEVEMENTS response format: Cant find 'CODE' attribute in R node");

				// Error response
				if (_Code.Value == "ERROR")
					ErrorMSG = _RElement.GetStrAttr("MSG");
				// Success response
				else if (_Code.Value == "OK")
				{
					m_Cups = ParseAllCups(_Packet.SelectElements("/R/P/CUPS/CUP"));
					IsOK = true;
				}
			}
			catch (Exception e)
			{
				Print.LogException(e);
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}

		/// <summary>
		/// Returns an empty dictionary rather than null when the node sequence is null. Missing ID
		/// or COUNT attributes default to 0, and a repeated ID keeps the last count: ID=2 COUNT=5
		/// followed by ID=2 COUNT=7 yields {2: 7}.
		/// </summary>
		private static Dictionary<int, int> ParseAllCups(IEnumerable<XElement> _Cups)
		{
			var _Return = new Dictionary<int, int>();

			if (_Cups != null)
			{
				foreach (var _Cup in _Cups)
					_Return[_Cup.GetIntAttr("ID", 0)] = _Cup.GetIntAttr("COUNT", 0);
			}

			return _Return;
		}
	}
}
