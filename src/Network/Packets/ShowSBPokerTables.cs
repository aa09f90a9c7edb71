/*
 * Lists every table in a category with SBP_SHOWTABLES. The parser fills m_Tables from each TABLE
 * element under /R/P/TABLES on an OK code, and the success callback then passes that array to the
 * caller.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets {
	/// <summary>
	/// Получение информации о всех столах, в определенной категории
	/// </summary>
	public class ShowSBPokerTables : Packet {
		private TableInfo[] m_Tables;


		#region .ctor
		public ShowSBPokerTables(string _CategoryID, Action<TableInfo[]> _Success, Action<string> _Failed)
			: base(string.Format("SBP_SHOWTABLES -c{0}", _CategoryID),
					null,
					_Failed,
					null,
					true) {

			Success = () => {
				if (_Success != null)
					_Success(m_Tables);
			};
		}
		#endregion


		#region public: IServerResponseParser
		public override void ResponseParser(XContainer _Packet) {
			try {

				XElement _RElement = _Packet.SelectSingleElement("/R/R");
				if (_RElement != null) {

					XAttribute _CodeAttr = _RElement.Attribute("CODE");
					if (_CodeAttr != null) {
						if (_CodeAttr.Value == "ERROR") {
							ErrorMSG = _RElement.GetStrAttr("MSG");
						} else if (_CodeAttr.Value == "OK") {
							// Tables are parsed and stored before IsOK is set, so a throw inside
							// ParseAll leaves the packet not OK.
							m_Tables = TableInfo.ParseAll(_Packet.SelectElements("/R/P/TABLES/TABLE"));
							IsOK = true;
						}
					} else
						throw new System.Exception("Error in SBP_SHOWTABLES response format: Cant find 'CODE' attribute in R node");
				}
			} catch (System.Exception _e) {
				// A parse failure is logged and replaced by the localized invalid-format message;
				// the raw exception text is not kept.
				Print.LogException(_e);
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
			}
		}
		#endregion
	}
}
