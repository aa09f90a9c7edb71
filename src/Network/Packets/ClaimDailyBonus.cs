/*
 * Claims or rejects the daily bonus with CLAIMDAILYBONUS; Convert.ToInt32 turns the flag into -r1
 * or -r0. Both callbacks receive the parsed DAILY_BONUS info, and failure also gets the error
 * text.
 */
using System;
using System.Xml.Linq;
using UnityEngine;

namespace Network.Packets {
  public class ClaimDailyBonus : Packet {
    MarathonInfo m_DailyBonusInfo;
    public ClaimDailyBonus(bool _Reject, Action<MarathonInfo> _Success, Action<MarathonInfo, string> _Failed)
      : base(string.Format("CLAIMDAILYBONUS -r{0}", Convert.ToInt32(_Reject)), true, true) {
      Success = () => {
        if (_Success != null) _Success(m_DailyBonusInfo); };
      Failed = () => {
        if (_Failed != null) _Failed(m_DailyBonusInfo, Error.Text); };
    }
    public override void ResponseParser(XContainer _Packet) {
      try {
        XElement root = _Packet.SelectSingleElement("/R/R");
        if (root != null) {
          XAttribute code = root.Attribute("CODE");
          if (code != null) {
            if (code.Value == "ERROR")
              ErrorMSG = root.GetStrAttr("MSG");
            else if (code.Value == "OK") {
              IsOK = true; }
            // This is parsed whenever CODE exists, even on ERROR; if it throws after an ERROR, the
            // catch overwrites the server's MSG with the generic text.
            m_DailyBonusInfo = new MarathonInfo(_Packet.SelectSingleElement("/R/P/DAILY_BONUS"));
          } else
            throw new Exception("Error in CLAIMDAILYBONUS response format: Cant find 'CODE' attribute in R node");
        }
      } catch (Exception ex) {
        Print.LogException(ex);
        ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
      }
    }
  }
}
