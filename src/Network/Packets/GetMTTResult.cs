/*
 * Requests the MTT_GETTOP rating for one tournament, category and room, and parses the
 * MTT_DESCRIPTION node into an MTTRatingInfo. It follows the current-info request and differs only
 * in its command and arguments.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class GetMTTResult : Packet
	{
		private MTTRatingInfo m_Info;

		/// <summary>
		/// The arguments are inserted as given: tournament 7, category "A" and room 2 produce
		/// "MTT_GETTOP -t7 -cA -r2".
		/// </summary>
		public GetMTTResult(int _TournamentId, string _CategoryID, int _MTTRoom,
		                    Action<MTTRatingInfo> _Success, Action<string> _Failed)
			: base(
				string.Format(
					"MTT_GETTOP -t{0} -c{1} -r{2}",
					_TournamentId,
					_CategoryID,
					_MTTRoom),
				null,
				_Failed,
				() =>
				{
					// As in the current-info packet, the cancel slot reports "timeout" through
					// _Failed.
					if (_Failed != null)
						_Failed("timeout");
				}, true)
		{
			Success = delegate
			          {
				          if (_Success != null)
					          _Success(m_Info);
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
					throw new Exception("Error in MTT_GETTOP response format: Cant find 'CODE' attribute in R node");

				// Error response
				if (_Code.Value == "ERROR")
					ErrorMSG = _RElement.GetStrAttr("MSG");
				// Success response
				else if (_Code.Value == "OK")
				{
					m_Info = MTTRatingInfo.Parse(_Packet.SelectSingleElement("/R/P/MTT_DESCRIPTION"));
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
