/*
 * Asks the server for the table list of one category and passes the parsed tables to the caller's
 * success callback. The base constructor gets no success action. The constructor installs its own
 * Success closure, which hands over m_Tables. ResponseParser fills m_Tables and sets IsOK only
 * when the response CODE is OK.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class ShowThreeCardPokerTables : Packet
	{
		public ShowThreeCardPokerTables(string _CategoryID, Action<TableInfo[]> _Success, Action<string> _Failed)
			: base(string.Format(
				"SP_SHOWTABLES -c{0}",
				_CategoryID),
				null,
				_Failed,
				null,
				true)
		{
			// The closure reads m_Tables when it runs, not when it is built, so it sees whatever
			// ResponseParser stored; a null callback is skipped.
			Success = () =>
			{
				if(_Success != null)
					_Success(m_Tables);
			};
		}

		TableInfo[] m_Tables;

		public override void ResponseParser(XContainer _Packet)
		{
			try
			{
				var r = _Packet.SelectSingleElement("/R/R");
				// Without an /R/R node, neither IsOK nor ErrorMSG is set.
				if(r == null)
					return;

				var res = r.Attribute("CODE");
				if(res == null)
					throw new Exception(
						"Error in TCPOKER_SHOWTABLES response format: Cant find 'CODE' attribute in R node");

				if(res.Value == "ERROR")
					ErrorMSG = r.GetStrAttr("MSG");
				else if(res.Value == "OK")
				{
					m_Tables = TableInfo.ParseAll(_Packet.SelectElements("/R/P/TABLES/TABLE"));
					IsOK = true;
				}
			}
			catch(Exception ex)
			{
				// Any parse failure, including a missing CODE attribute, is logged and reported as
				// a localized generic format error.
				Print.LogException(ex);
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}
	}
}
