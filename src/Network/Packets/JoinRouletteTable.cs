/*
 * Sits the player at a roulette table with a chip amount and, optionally, a seat, and reads back
 * the joined table. ResponseParser fills m_Table from /R/P/TABLE on CODE OK, and the success
 * closure reads it when invoked. CODE ERROR stores the server's MSG. A missing CODE throws and is
 * turned into a localized invalid-format message.
 */
#region using

using System;
using Network.Packets;
using System.Xml.Linq;
using UnityEngine;

#endregion

namespace Network.Packets
{
    public class JoinRouletteTable : Packet
    {
        #region members-locals

        private TableInfo m_Table;
        #endregion

        /// <summary>
        /// Sits at the table with _Amount chips; a null _Place lets the server pick the seat.
        /// </summary>
        public JoinRouletteTable(ulong _TableID, int? _Place, long _Amount, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
            : base(string.Format("ROULETTE_JOIN -d{0} -m{1}", _TableID, _Amount) + (_Place.HasValue ? string.Format(" -p{0}", _Place) : string.Empty), null, _Failed, _Cancel, true)
        {
            // For example, table 42, seat 3 and 500 chips give "ROULETTE_JOIN -d42 -m500 -p3".
            Success = () => { if (_Success != null) _Success(m_Table); };
        }
        #region Parsers

        public override void ResponseParser(XContainer _Packet)
        {
            try
            {
                XElement nodeResponse = _Packet.SelectSingleElement("/R/R");
                if (nodeResponse != null)
                {
                    XAttribute codeAttr = nodeResponse.Attribute("CODE");
                    if (codeAttr != null)
                    {
                        if (codeAttr.Value == "ERROR")
                        {
                            ErrorMSG = nodeResponse.GetStrAttr("MSG");
                        }
                        else if (codeAttr.Value == "OK")
                        {
                            // Unlike table creation, a table that will not parse does not throw
                            // here. It just leaves IsOK false.
                            m_Table = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/TABLE"), false);
                            IsOK = m_Table != null;
                        }
                    }
                    else
                    {
                        throw new Exception("Error in ROULETTE_JOIN response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (Exception ex)
            {
                Print.LogException(ex);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }
        #endregion
    }
}
