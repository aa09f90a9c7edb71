/*
 * Claims an achievement reward with CLAIMACHIEVEMENTREWARD; the reply carries no data, so only its
 * CODE decides the outcome.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets {
  public class ClaimAchievementReward : Packet {
    public ClaimAchievementReward(ulong _ID, Action _Success, Action<string> _Failed)
      : base(string.Format("CLAIMACHIEVEMENTREWARD -a{0}", _ID), _Success, _Failed) { }
    public override void ResponseParser(XContainer _Packet) {
      try {
        XElement root = _Packet.SelectSingleElement("/R/R");
        if (root != null) {
          XAttribute code = root.Attribute("CODE");
          if (code != null) {
            // ERROR takes the server's MSG as the error text; a missing CODE or any parse
            // exception sets the generic invalid-format text instead, and IsOK stays false.
            if (code.Value == "ERROR")
              ErrorMSG = root.GetStrAttr("MSG");
            else if (code.Value == "OK") {
              IsOK = true; }
          } else
            throw new Exception("Error in CLAIMACHIEVEMENTREWARD response format: Cant find 'CODE' attribute in R node");
        }
      } catch (Exception ex) {
        Print.LogException(ex);
        ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
      }
    }
  }
}
