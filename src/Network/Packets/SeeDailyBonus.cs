/*
 * Asks for the daily bonus with SEEDAILYBONUS and passes a MarathonInfo to the success callback. A
 * cancel is reported through the failure callback with the text "timeout".
 */
using System;
using System.Xml.Linq;


namespace Network.Packets
{
	public class SeeDailyBonus : Packet {
		public SeeDailyBonus (Action<MarathonInfo> _Success, Action<string> _Failed) :
			base ("SEEDAILYBONUS", null, _Failed, () => {
				if (_Failed != null) {
					_Failed ("timeout");
				}
			}, true) {
			Success = () => {
				if (_Success != null) {
					_Success (m_DailyBonusInfo);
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
							IsOK = true;
						}
						// This runs for every CODE value, ERROR included, so m_DailyBonusInfo is
						// filled even on failure. If building it throws, the catch sets the
						// localized format error.
						m_DailyBonusInfo = new MarathonInfo (_Packet.SelectSingleElement ("/R/P/DAILY_BONUS"));
					}
					else {
						throw new Exception ("Error in SEEDAILYBONUS response format: Cant find 'CODE' attribute in R node");
					}
				}
			}
			catch (Exception ex) {
				Print.LogException (ex);
				ErrorMSG = Language.Get ("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}

		private MarathonInfo m_DailyBonusInfo;
	}
}
