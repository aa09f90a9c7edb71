/*
 * Creates an account with CREATEPROFILE, URL-escaping login, password and name and appending
 * AppConfig.LOGIN_PARAMS, then maps server errors to localized login messages.
 */
using System;
using System.Xml.Linq;
using UnityEngine;

namespace Network.Packets {
  public class CreateProfile : Packet {
    public CreateProfile(string _Login, string _Password, string _Name, Action _Success, Action<string> _Failed, Action _Cancel)
      : base(string.Format("CREATEPROFILE -u{0} -p{1} -n{2} {3}", WWW.EscapeURL(_Login), WWW.EscapeURL(_Password), WWW.EscapeURL(_Name), AppConfig.LOGIN_PARAMS),
      _Success, _Failed, _Cancel) { }

    public override void ResponseParser(XContainer _Packet) {
      try {
        XElement root = _Packet.SelectSingleElement("/R/R");
        if (root != null) {
          XAttribute code = root.Attribute("CODE");
          if (code != null) {
            if (code.Value == "ERROR") {
              string error = root.GetStrAttr("ERROR_ID", string.Empty);
              string errorMsg = root.GetStrAttr("MSG", string.Empty);
              // The key is LOGIN_ERROR_ plus ERROR_ID, e.g. ERROR_ID 5 gives LOGIN_ERROR_5; the
              // server's MSG is passed along as a further argument.
              ErrorMSG = Language.Get("LOGIN_ERROR_" + error, true, errorMsg);
            } else
              IsOK = code.Value == "OK";
          } else
            throw new Exception("Error in CREATEPROFILE response format: Cant find 'CODE' attribute in R node");
        }
      } catch (Exception ex) {
        Print.LogException(ex);
        ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
      }
    }
  }
}
