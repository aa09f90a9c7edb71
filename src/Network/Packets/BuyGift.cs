/*
 * Buys a gift for a list of players with GIFT and hands the parsed gift to the caller's success
 * callback; it is a request that is not resent.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets {
  public class BuyGift : Packet {
    Gift m_Gift;
    public BuyGift(string _GiftID, PlayerInfo[] _Players, Action<Gift> _Success, Action<string> _Failed, Action _Cancel)
      : base(string.Format("GIFT -g{0} -u{1}", _GiftID, Utility.GenerateUsersList(_Players)), null, _Failed, _Cancel, false) {
      // Success is replaced after the base constructor so it can pass m_Gift, which is read when
      // the callback runs, after ResponseParser has filled it.
      Success = () => {
        if (_Success != null) _Success(m_Gift); };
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
              IsOK = true;
              m_Gift = new Gift(_Packet.SelectSingleElement("/R/P/GIFT"));
            }
          } else
            throw new Exception("Error in GIFT response format: Cant find 'CODE' attribute in R node");
        }
      } catch (Exception ex) {
        Print.LogException(ex);
        ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
      }
    }
  }
}
