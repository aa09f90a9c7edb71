/*
 * Opens a desk for observing, optionally reserving a seat through -r1 and an optional -p place.
 * The reply's DESK is parsed into m_TableInfo, which the success callback receives when invoked.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class ObserveBlackjackTable : Packet
    {
      TableInfo m_TableInfo = null;

      public ObserveBlackjackTable(ulong _TableID, bool _Reserve, int? _Place, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel) 
        : base(string.Format("BLACKJACK_OBSERVE -d{0}", _TableID) + GetReserveCmd(_Reserve,_Place), null, _Failed, _Cancel)
      {
        Success = () => { if (_Success != null) _Success(m_TableInfo); };
      }

      public override void ResponseParser(XContainer _Packet)
      {
        try
        {
          // Check for failure
          XElement _R1 = _Packet.SelectSingleElement("/R/R");
          // A missing /R/R is silently ignored, while a present one without CODE throws; an ERROR
          // code or an exception leaves IsOK unset.
          if (_R1 != null)
          {
            XAttribute _Code = _R1.Attribute("CODE");
            if (_Code != null)
            {
              if (_Code.Value == "ERROR")
                ErrorMSG = _R1.GetStrAttr("MSG");
              else if (_Code.Value == "OK")
              {
                m_TableInfo = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/DESK"),false);

                IsOK = true;
              }
            }
            else
              throw new Exception("Error in OBSERVE response format: Cant find 'CODE' attribute in R node");
          }          
        }
        catch (Exception _Ex)
        {
          Print.LogException(_Ex);
          ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
        }

      }

      /// <summary>
      /// With _Reserve true and place 2 this returns " -r1 -p2"; with _Reserve false the place is
      /// ignored and the suffix is empty.
      /// </summary>
      private static string GetReserveCmd(bool _Reserve, int? _Place)
      {
        if( _Reserve )
          return " -r1" + (_Place.HasValue ? string.Format(" -p{0}", _Place) : string.Empty);

        return string.Empty;
      }
    }
}
