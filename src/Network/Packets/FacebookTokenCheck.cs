/*
 * Checks a Facebook token with FACEBOOKTOKENCHECK and passes the PlayerInfo parsed from the
 * reply's PLAYER element to the success callback.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets {
  public class FacebookTokenCheck : Packet {
    public PlayerInfo PlayerInfo;
    /// <summary>
    /// Failure is a plain Action, so the packet is a request only when _Failed is not null.
    /// </summary>
    public FacebookTokenCheck(string _FacebookToken, Action<PlayerInfo> _Success, Action _Failed)
      : base(string.Format("FACEBOOKTOKENCHECK -t{0}", _FacebookToken), null, _Failed) {
      Success = () => {
        if (_Success != null) _Success(PlayerInfo); };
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
              XElement player = _Packet.SelectSingleElement("/R/P/PLAYER");
              // Without a PLAYER element the packet still succeeds and the callback receives null.
              if (player != null)
                PlayerInfo = global::PlayerInfo.Parse(player, GameID.INVALID);
            }
          } else
            throw new Exception("Error in FACEBOOKTOKENCHECK response format: Cant find 'CODE' attribute in R node");
        }
      } catch (Exception ex) {
        Print.LogException(ex);
        ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
      }
    }
  }
}
