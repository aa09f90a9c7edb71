/*
 * Requests tables with SEARCHUSER, either for a friends list sent with -f0 or with -f1 and no user
 * list. Neither constructor gives the base a success callback. Each sets Success to a closure that
 * reads m_Tables, which ResponseParser fills, so the caller gets the parsed array when Success
 * runs.
 */
using System;
using System.Xml.Linq;


namespace Network.Packets
{
	public class SearchUser : Packet
	{
		public SearchUser (PlayerInfo[] _Friends, Action<TableInfo[]> _Success, Action<string> _Failed) :
			base (String.Format ("SEARCHUSER -u{0} -f0", Utility.GenerateUsersList (_Friends)),
			      null, _Failed, null, true) {
			Success = () => {
				if (_Success != null) {
					_Success (m_Tables);
				}
			};
		}

		public SearchUser (Action<TableInfo[]> _Success, Action<string> _Failed) :
			base ("SEARCHUSER -f1",
			      null, _Failed, null, true) {
			Success = () => {
				if (_Success != null) {
					_Success (m_Tables);
				}
			};
		}
		
		/// <summary>
		/// ERROR stores the server message, and OK maps every /R/P/DESKS/DESK into m_Tables. A
		/// reply without /R/R changes nothing. Any exception, including the one for a missing CODE,
		/// is logged and replaced by the localized format error.
		/// </summary>
		public override void ResponseParser (XContainer _Packet) {
			try {
				XElement responseElement = _Packet.SelectSingleElement ("/R/R");
				if (responseElement != null) {
					XAttribute code = responseElement.Attribute ("CODE");
					if (code != null) {
						if (code.Value == "ERROR") {
							ErrorMSG = responseElement.GetStrAttr ("MSG");
						}
						else if (code.Value == "OK") {
							m_Tables = TableInfo.ParseAll (
								_Packet.SelectElements ("/R/P/DESKS/DESK")
								);
							IsOK = true;
						}
					}
					else {
						throw new Exception ("Error in SEARCHUSER response format: Cant find 'CODE' attribute in R node");
					}
				}
			}
			catch (Exception ex) {
				Print.LogException (ex);
				ErrorMSG = Language.Get ("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}

		private TableInfo[] m_Tables;
	}
}
