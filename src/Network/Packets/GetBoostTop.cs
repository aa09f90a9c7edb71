/*
 * Fetches the TNBOOSTGETTOP leaderboard and splits its CATEGORY nodes into an overall list and
 * per-category lists keyed by the raw ID attribute. The success callback receives both containers
 * together.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Network.Packets
{
	public class GetBoostTop : Packet
	{
		private PlayerInfo[] m_BestPlayers;

		/// <summary>
		/// Only non-empty lists are stored here, and the first list seen for an ID is kept.
		/// </summary>
		private readonly Dictionary<string, PlayerInfo[]> m_Categories = new Dictionary<string, PlayerInfo[]>();

		public GetBoostTop(Action<PlayerInfo[], Dictionary<string, PlayerInfo[]>> _Success, Action<string> _Failed = null)
			: base("TNBOOSTGETTOP", null, _Failed)
		{
			Success = delegate
			          {
				          if (_Success != null)
					          _Success(m_BestPlayers, m_Categories);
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
					var _CategoryNodeList = _Packet.SelectElements("/R/P/TN_BOOST/TOP/CATEGORY");
					foreach (XElement _CategoryNode in _CategoryNodeList)
					{
						// A missing ID attribute yields an empty-string key, which is handled like
						// any other category other than "0".
						var _ID = _CategoryNode.GetStrAttr("ID", string.Empty);
						var _Players = PlayerInfo.ParseAll(_CategoryNode.SelectElements("PLAYER"), GameID.POKER);
						// Category "0" is the overall top and is assigned even when empty or null,
						// and a later "0" node overwrites it. For example, nodes with IDs "0",
						// "3", "3" set m_BestPlayers from the first node, store category "3" from
						// the second, and ignore the third.
						if (_ID == "0")
							m_BestPlayers = _Players;
						else if (_Players != null && _Players.Length > 0)
						{
							if (!m_Categories.ContainsKey(_ID))
								m_Categories[_ID] = _Players;
						}
					}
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
