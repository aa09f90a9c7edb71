/*
 * Claims a marathon reward with CLAIMMARATHONREWARD and passes the MarathonBonus parsed from
 * MARATHON_CAMP to the caller's success callback.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets {
  public class ClaimMarathonReward : Packet {
    MarathonBonus m_Desc;
    public ClaimMarathonReward(int _MarathonID, Action<MarathonBonus> _Success, Action<string> _Failed)
      : base(string.Format("CLAIMMARATHONREWARD -c{0}", _MarathonID), null, _Failed) {
      // Overrides the base Success, which was null, so the callback receives m_Desc as filled by
      // ResponseParser.
      Success = () => {
        if (_Success != null) _Success(m_Desc); };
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
              // The bonus is parsed before IsOK is set, so if parsing throws, the packet fails
              // with the generic error text.
              m_Desc = MarathonBonus.Parse(_Packet.SelectSingleElement("/R/P/MARATHON_CAMP"));
              IsOK = true; }
          } else
            throw new Exception("Error in CLAIMMARATHONREWARD response format: Cant find 'CODE' attribute in R node");
        }
      } catch (Exception ex) {
        Print.LogException(ex);
        ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
      }
    }
  }
}
