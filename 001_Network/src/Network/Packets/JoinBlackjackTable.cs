using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class JoinBlackjackTable : Packet
    {
        private TableInfo m_Table = null;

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
