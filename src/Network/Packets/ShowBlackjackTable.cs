/*
 * Fetches one blackjack table's details by id; ResponseParser stores the parsed DESK and sets
 * IsOK, and the success callback then passes that table on.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class ShowBlackjackTable : Packet
    {
        TableInfo m_Table = null;

    /// <summary>
    /// Failures are reported through the failure handler; no cancel handler is given.
    /// </summary>
    public ShowBlackjackTable(ulong _TableID, Action<TableInfo> _Success, Action<string> _Failed) : base(string.Format("BLACKJACK_SHOWTABLE -d{0}", _TableID), null, _Failed)
        {
            Success = () => { if (_Success != null) _Success(m_Table);};
        }

        public override void ResponseParser(XContainer _Packet)
        {
            try
            {
              // Check for failure
              XElement _R1 = _Packet.SelectSingleElement("/R/R");
              // A missing /R/R is silently ignored, a missing CODE throws into the catch, and a
              // CODE other than ERROR or OK sets nothing.
              if( _R1 != null )
              {
                XAttribute _Code = _R1.Attribute("CODE");
                if( _Code != null )
                {
                  if( _Code.Value == "ERROR" )
                    ErrorMSG = _R1.GetStrAttr("MSG");
                  else if( _Code.Value == "OK" )
                  {
                    m_Table = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/DESK"), false);

                    IsOK = true;
                  }
                }
                else
                  throw new Exception("Error in BJ_SHOWTABLE response format: Cant find 'CODE' attribute in R node");
              }                         
            }
            catch (Exception _Ex)
            {
                // Any exception, including a malformed DESK, is logged and replaced by the
                // localized invalid-format message.
                Print.LogException(_Ex);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }

        }
    }
}
