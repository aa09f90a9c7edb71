/*
 * Requests one table's details with SBP_SHOWTABLE. The response parser reads the result code and
 * stores either the parsed table or the server message. The success callback later hands the
 * stored table to the caller.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets {
	/// <summary>
	/// Получение информации о столе, с указанным идентификатором
	/// </summary>
	public class ShowSBPokerTable : Packet {
		private TableInfo m_Table;


		#region .ctor
		public ShowSBPokerTable(ulong _TableID, Action<TableInfo> _Success, Action<string> _Failed)
			: base(string.Format("SBP_SHOWTABLE -d{0}", _TableID),
					null,
					_Failed,
					null,
					true) {

			Success = () => {
				if (_Success != null)
					_Success(m_Table);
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
						// ERROR copies MSG into ErrorMSG. Any other code sets nothing, and a
						// missing /R/R node leaves IsOK and ErrorMSG untouched.
						if (_CodeAttr.Value == "ERROR") {
							ErrorMSG = _RElement.GetStrAttr("MSG");
						} else if (_CodeAttr.Value == "OK") {
							m_Table = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/TABLE"), false);
							IsOK = true;
						}
					} else
						throw new System.Exception("Error in SBP_SHOWTABLE response format: Cant find 'CODE' attribute in R node");
				}
			} catch (System.Exception _e) {
				// Any failure here, including the missing CODE exception, is logged and turned
				// into a localized invalid-format message.
				Print.LogException(_e);
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
			}
		}
		#endregion
	}
}
