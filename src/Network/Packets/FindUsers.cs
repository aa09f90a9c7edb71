/*
 * Builds a FINDUSERS request that searches either by a free-text query or by a numeric user ID,
 * with a fixed -l20 argument, and turns the reply into a PlayerInfo array. ResponseParser stores
 * the players in m_Players. The Success closure built in each constructor reads that field when it
 * runs, so it passes on whatever the parser stored.
 */
using System;
using System.Xml.Linq;
using UnityEngine;

namespace Network.Packets
{
	public class FindUsers : Packet
	{
		private PlayerInfo[] m_Players;

		public FindUsers(string _Query, Action<PlayerInfo[]> _Success, Action<string> _Failed)
			: base(
				string.Format(
					"FINDUSERS -q{0} -l20",
					WWW.EscapeURL(_Query)),
				_Failure: _Failed, _ByPassWaitingQueue: true)
		{
			Success = delegate
			          {
				          if (_Success != null)
					          _Success(m_Players);
			          };
		}

		public FindUsers(ulong _ID, Action<PlayerInfo[]> _Success, Action<string> _Failed)
			: base(
				string.Format(
					"FINDUSERS -u{0} -l20",
					_ID),
				_Failure: _Failed, _ByPassWaitingQueue: true)
		{
			Success = delegate
			          {
				          if (_Success != null)
					          _Success(m_Players);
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
					throw new Exception("Error in FINDUSERS response format: Cant find 'CODE' attribute in R node");

				if (_Code.Value == "ERROR")
					ErrorMSG = _RElement.GetStrAttr("MSG");
				else if (_Code.Value == "OK")
				{
					// IsOK is set before the players are parsed, so an exception from ParseAll
					// leaves IsOK true while the catch also sets ErrorMSG.
					IsOK = true;

					var _PlayerNodeList = _Packet.SelectElements("/R/P/PLAYERS/BDY");

					m_Players = PlayerInfo.ParseAll(_PlayerNodeList, GameID.INVALID);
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
