/*
 * Spends a lottery ticket with USELOTTERYTICKET and passes the player's LOTTERY_TICKETS value to
 * the success callback. The same failure callback also serves as the cancel callback.
 */
using System;
using System.Xml.Linq;


namespace Network.Packets
{
	public class UseLotteryTicket : Packet {
		public UseLotteryTicket (Action<int> _Success, Action _Failed) :
			base ("USELOTTERYTICKET", null, _Failed, _Failed, true) {
			Success = () => {
				if (_Success != null) {
					_Success (m_TicketNum);
				}
			};
		}

		public override void ResponseParser (XContainer _Packet) {
			try {
				XElement responseElement = _Packet.SelectSingleElement ("/R/R");
				if (responseElement != null) {
					var code = responseElement.Attribute ("CODE");
					if (code != null) {
						if (code.Value == "ERROR") {
							ErrorMSG = responseElement.GetStrAttr ("MSG");
						}
						else if (code.Value == "OK") {
							// Only an OK reply reads /R/P/PLAYER, so m_TicketNum stays 0 on ERROR.
							// An exception while reading it leaves IsOK false and sets the
							// localized format error.
							XElement playerElement = _Packet.SelectSingleElement ("/R/P/PLAYER");
							m_TicketNum = playerElement.GetIntAttr ("LOTTERY_TICKETS");
							IsOK = true;
						}
					}
					else {
						throw new Exception ("Error in USELOTTERYTICKET response format: Cant find 'CODE' attribute in R node");
					}
				}
			}
			catch (Exception ex) {
				Print.LogException (ex);
				ErrorMSG = Language.Get ("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}

		private int m_TicketNum;
	}
}
