/*
 * Fetches tables: Desk asks for one table by ID with DESK, and DesksInfo asks for several at once
 * with DESKSINFO. Each overrides Success so the caller's callback receives the parsed TableInfo or
 * array, which ResponseParser fills before the callback runs.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets {
  public class Desk : Packet {
    TableInfo m_Table;
    public Desk(ulong _TableID, bool _Resend, Action<TableInfo> _Success, Action<string> _Failed)
      : base(string.Format("DESK -t{0}", _TableID), null, _Failed, null, _Resend) {
      Success = delegate { if (_Success != null) _Success(m_Table); };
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
              m_Table = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/DESK"), false);
              // Success requires a parsed table; a null result leaves IsOK false with no error
              // text set on this path.
              IsOK = m_Table != null; }
          } else
            throw new Exception("Error in DESK response format: Cant find 'CODE' attribute in R node");
        }
      } catch (Exception ex) {
        Print.LogException(ex);
        ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
      }
    }
  }
  public class DesksInfo : Packet {
    TableInfo[] m_Tables;
    public DesksInfo(TableInfo[] _Tables, Action<TableInfo[]> _Success, Action<string> _Failed)
      : base(string.Format("DESKSINFO -d{0}", GenerateTablesList(_Tables)), null, _Failed) {
      Success = () => {
        if (_Success != null) _Success(m_Tables); };
    }
    /// <summary>
    /// Lists each table as ServerID:ID, comma-joined; e.g. tables (2, 15) and (3, 40) give
    /// 2:15,3:40.
    /// </summary>
    static string GenerateTablesList(TableInfo[] _Tables) {
      string[] tables = new string[_Tables.Length];
      for (int i=0; i<_Tables.Length; ++i) tables[i] = string.Format("{0}:{1}", _Tables[i].ServerID, _Tables[i].ID);
      return string.Join(",", tables);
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
              // Every DESK element under /R/P/DESKS is parsed; IsOK is set afterwards, so a parse
              // exception fails the packet.
              m_Tables = TableInfo.ParseAll(_Packet.SelectElements("/R/P/DESKS/DESK"));
              IsOK = true; }
          } else
            throw new Exception("Error in DESKSINFO response format: Cant find 'CODE' attribute in R node");
        }
      } catch (Exception ex) {
        Print.LogException(ex);
        ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
      }
    }
  }
}
