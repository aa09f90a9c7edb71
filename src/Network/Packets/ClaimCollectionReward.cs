/*
 * Claims the collection reward with CLAIMCOLLECTIONREWARD and passes the COLLECTION parsed from
 * the reply to the caller's success callback.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets {
  public class ClaimCollectionReward : Packet {
    Collection m_Collection;
    public ClaimCollectionReward(Action<Collection> _Success, Action<string> _Failed)
      : base(string.Format("CLAIMCOLLECTIONREWARD"), null, _Failed) {
      // Replaces the base Success so the callback gets m_Collection as it stands when the reply is
      // handled.
      Success = () => {
        if (_Success != null) _Success(m_Collection); };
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
              // The collection is built before IsOK is set, so a parse exception leaves the packet
              // failed with the generic error text.
              m_Collection = new Collection(_Packet.SelectSingleElement("/R/P/COLLECTION"));
              IsOK = true; }
          } else
            throw new Exception("Error in CLAIMCOLLECTIONREWARD response format: Cant find 'CODE' attribute in R node");
        }
      } catch (Exception ex) {
        Print.LogException(ex);
        ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
      }
    }
  }
}
