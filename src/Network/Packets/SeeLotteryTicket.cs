/*
 * Fetches the current lottery with SEELOTTERYTICKET and passes the parsed LotteryDesc to the
 * success callback. A cancel is reported as a failure with the text "timeout".
 */
using System;
using System.Xml.Linq;


namespace Network.Packets
{
	public class SeeLotteryTicket : Packet {
		public SeeLotteryTicket (Action<LotteryDesc> _Success, Action<string> _Failed) :
			base ("SEELOTTERYTICKET", null, _Failed, () => {
				if (_Failed != null) {
					_Failed ("timeout");
				}
			}, true) {
			Success = () => {
				if (_Success != null) {
					_Success (m_Lottery);
				}
			};
		}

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
							// Only an OK reply parses /R/P/LOTTERY. IsOK is set after
							// LotteryDesc.Parse, so if the parse throws, IsOK stays unset and the
							// catch stores the localized format error.
							XElement lotteryElement = _Packet.SelectSingleElement ("/R/P/LOTTERY");
							m_Lottery = LotteryDesc.Parse (lotteryElement);
							IsOK = true;
						}
					}
					else {
						throw new Exception ("Error in SEELOTTERYTICKET response format: Cant find 'CODE' attribute in R node");
					}
				}
			}
			catch (Exception ex) {
				Print.LogException (ex);
				ErrorMSG = Language.Get ("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}

		private LotteryDesc m_Lottery;
	}
}
