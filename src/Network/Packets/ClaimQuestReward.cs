/*
 * Claims a quest reward with CLAIMQUESTREWARD; the reply carries no data, so its CODE alone
 * decides between the callbacks.
 */
using System;
using System.Xml.Linq;
using UnityEngine;

namespace Network.Packets {
  public class ClaimQuestReward : Packet {
    public ClaimQuestReward(ulong _QuestId, Action _Success, Action<string> _Failed)
      : base(string.Format("CLAIMQUESTREWARD -q{0}", _QuestId), _Success, _Failed) { }
    public override void ResponseParser(XContainer _Packet) {
      try {
        XElement root = _Packet.SelectSingleElement("/R/R");
        if (root != null) {
          XAttribute code = root.Attribute("CODE");
          if (code != null) {
            // ERROR copies the server's MSG into the error text; a missing CODE or any exception
            // sets the generic invalid-format text, and IsOK stays false.
            if (code.Value == "ERROR")
              ErrorMSG = root.GetStrAttr("MSG");
            else if (code.Value == "OK") {
              IsOK = true; }
          } else
            throw new Exception("Error in GETQUESTREWARD response format: Cant find 'CODE' attribute in R node");
        }
      } catch (Exception ex) {
        Print.LogException(ex);
        ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
      }
    }
  }
}
