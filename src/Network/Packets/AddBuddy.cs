/*
 * Sends ADDBUDDY for a user ID and parses the reply itself, turning server error IDs into
 * localized text and treating only a result code of 1 as success.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets {
  public class AddBuddy : Packet {
    public AddBuddy(ulong _ID, Action _Success, Action<string> _Failed, Action _Cancel)
      : base(string.Format("ADDBUDDY -u{0}", _ID), _Success, _Failed, _Cancel) { }

    /// <summary>
    /// Maps result codes 1 to 3 to localized text; any other code gives an empty string.
    /// </summary>
    static string ResponseCodeToString(int _Code) {
      switch (_Code) {
        case 1: return Language.Get("PACKET_CODE_ADD_BUDDY_1");
        case 2: return Language.Get("PACKET_CODE_ADD_BUDDY_2");
        case 3: return Language.Get("PACKET_CODE_ADD_BUDDY_3");
        default: return string.Empty;
      }
    }
    public override void ResponseParser(XContainer _Packet) {
      try {
        XElement root = _Packet.SelectSingleElement("/R/R");
        if (root != null) {
          XAttribute code = root.Attribute("CODE");
          if (code != null) {
            if (code.Value == "ERROR") {
              string error = root.GetStrAttr("ERROR_ID");
              // A null or empty ERROR_ID falls back to the generic text; otherwise e.g. ERROR_ID 4
              // looks up ADDBUDDY_ERROR_4.
              ErrorMSG = string.IsNullOrEmpty(error) ? Language.Get("ERROR_PACKET_CANT_ADD_BUDDY") : Language.Get("ADDBUDDY_ERROR_" + error);
            } else if (code.Value == "OK") {
              int addCode = _Packet.SelectSingleElement("/R/P/CODE").GetIntAttr("VALUE");
              // The reply's VALUE decides the outcome: 1 sets IsOK, and any other value, such as
              // 2, leaves it false with no error text set here.
              IsOK = addCode == 1;
            }
          } else
            throw new Exception("Error in ADDBUDDY response format: Cant find 'CODE' attribute in R node");
        }
      } catch (Exception ex) {
        Print.LogException(ex);
        ErrorMSG = Language.Get("ERROR_PACKET_CANT_ADD_BUDDY");
      }
    }
  }
}
