/*
 * Asks the server to seat the player at a blackjack table and hands the parsed table to the
 * caller's success callback. The constructor builds the command text and wraps the success handler
 * so it reads m_Table, which only ResponseParser fills; invoking Success before a reply is parsed
 * passes null.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class JoinBlackjackTable : Packet
    {
        private TableInfo m_Table = null;

        /// <summary>
        /// Example: table 7, amount 100, auto-rebuy on, place 2 gives "BLACKJACK_JOIN -d7 -m100 -r1
        /// -p2"; with no place the " -p" part is left off.
        /// </summary>
        public JoinBlackjackTable(ulong _TableID, int? _Place, long _Amount, bool _AutoRebuy, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
            : base(string.Format("BLACKJACK_JOIN -d{0} -m{1} -r{2}", _TableID, _Amount, _AutoRebuy ? 1 : 0) + (_Place.HasValue ? string.Format(" -p{0}", _Place) : string.Empty), null, _Failed, _Cancel)
        {
            Success = () => { if (_Success != null) _Success(m_Table); };
        }

        /// <summary>
        /// IsOK is set only when the desk actually parses, so an OK reply without a usable DESK
        /// still counts as a failure.
        /// </summary>
        public override void ResponseParser(XContainer _Packet)
        {
          try
          {
            // Check for failure
            XElement _XRoot = _Packet.SelectSingleElement("/R/R");
            // A reply without an /R/R node sets neither IsOK nor ErrorMSG here.
            if (_XRoot != null)
            {
              XAttribute _XCode = _XRoot.Attribute("CODE");
              if (_XCode != null)
              {
                if( _XCode.Value == "ERROR" )
                  ErrorMSG = _XRoot.GetStrAttr("MSG"); 
                else if( _XCode.Value == "OK" )
                {
                  m_Table = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/DESK"),false);
                  IsOK = m_Table != null;
                }
              }
              else
                throw new Exception("Error in BLACKJACK_JOIN response format: Cant find 'CODE' attribute in R node");
            }
          }
          catch (Exception _Ex)
          {
            Print.LogException(_Ex);
            ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
          }
        }
    }
}
