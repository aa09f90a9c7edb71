/*
 * Requests the list of blackjack tables in one category and passes the parsed array to the
 * caller's success callback. The constructor wraps the success handler so it reads m_Tables, which
 * ResponseParser fills only on an OK reply; otherwise the callback gets null. Errors go to
 * ErrorMSG, either the server's MSG or, when parsing throws, a generic localized message.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class ShowBlackjackTables : Packet
    {
        TableInfo[] m_Tables = null;

        /// <summary>
        /// The category id is placed into the command as it is, e.g. "5" gives
        /// "BLACKJACK_SHOWTABLES -c5".
        /// </summary>
        public ShowBlackjackTables(string _CategoryID, Action<TableInfo[]> _Success, Action<string> _Failed)
            : base(string.Format("BLACKJACK_SHOWTABLES -c{0}", _CategoryID), null, _Failed)
        {
            Success = () => { if (_Success != null) _Success(m_Tables); };
        }

        public override void ResponseParser(XContainer _Packet)
        {
            try
            {
              // Check for failure
              XElement _R1 = _Packet.SelectSingleElement("/R/R");
                   // Without an /R/R node the method returns with IsOK and ErrorMSG untouched,
                   // unlike a missing CODE attribute, which throws.
                   if (_R1 != null)
                   {
                        XAttribute _Code = _R1.Attribute("CODE");
                        if (_Code != null)
                        {
                            if (_Code.Value == "ERROR")
                                ErrorMSG = _R1.GetStrAttr("MSG");
                            else if (_Code.Value == "OK")
                            {
                                // Desks are read from /R/P/DESKS/DESK; how an empty list parses
                                // depends on TableInfo.ParseAll.
                                m_Tables = TableInfo.ParseAll(_Packet.SelectElements("/R/P/DESKS/DESK"));
                              IsOK = true;
                            }
                        }
                        else
                            throw new Exception("Error in BJ_SHOWTABLES response format: Cant find 'CODE' attribute in R node");
                    }
            }
            catch (Exception _Ex)
            {
                // The exception detail is only logged; the caller sees the generic text instead.
                Print.LogException(_Ex);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }

        }
    }
}
