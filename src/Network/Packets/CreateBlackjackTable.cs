/*
 * Asks the server to create a blackjack table in a category, sending -P1 for private and -P0
 * otherwise. ResponseParser sets m_Table and IsOK, or ErrorMSG, and the success delegate reads
 * m_Table only when it is invoked, so it depends on parsing having run first.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class CreateBlackjackTable : Packet
    {
        private TableInfo m_Table = null;

        public CreateBlackjackTable(string _CategoryID, bool _Private, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
            : base(string.Format("BLACKJACK_CREATETABLE -c{0} -P{1}", _CategoryID, _Private ? 1 : 0), null, _Failed, _Cancel)
        {
            Success = () => { if (_Success != null) _Success(m_Table); };
        }

    public override void ResponseParser(XContainer _Packet)
        {
            try
            {
              var _R1 = _Packet.SelectSingleElement("/R/R");
              // A missing /R/R throws into the catch; a CODE that is absent or neither ERROR nor
              // OK sets nothing.
              if( _R1 != null )
              {
                var _Code = _R1.Attribute("CODE");
                if( _Code!= null )
                {
                  if( _Code.Value == "ERROR" )
                  {
                    ErrorMSG = _R1.GetStrAttr("MSG"); 
                  }
                  else if( _Code.Value == "OK" )
                  {
                    // A table of another type makes the as-cast yield null, which is thrown so
                    // IsOK stays unset.
                    m_Table = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/DESK"),false) as BlackjackTableInfo;
                    if( m_Table == null )
                      throw new Exception("Error in BLACKJACK_CREATETABLE: can't parse table, null value is returned");
                    
                    IsOK = true;
                  }
                } 
              } 
              else
                throw new Exception("Error in BLACKJACK_CREATETABLE response format: Cant find 'CODE' attribute in R node");
            }
            catch (Exception _Ex)
            {
                // Any parse failure is logged and replaced by the localized generic format
                // message.
                Print.LogException(_Ex);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }
    }
}
