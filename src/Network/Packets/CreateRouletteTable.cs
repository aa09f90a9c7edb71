/*
 * Asks the server to create a roulette table for a category, wheel type and privacy flag, and
 * reads back the new table. The success callback passes m_Table, which ResponseParser fills from
 * /R/P/TABLE when CODE is OK. CODE ERROR stores the server's MSG. A missing CODE or a table that
 * will not parse throws inside the try and becomes a localized invalid-format message.
 */
#region using

using System;
using Network.Packets;
using System.Xml.Linq;
using UnityEngine;

#endregion

namespace Network.Packets
{
    public class CreateRouletteTable : Packet
    {
        #region members-locals

        private TableInfo m_Table;
        #endregion

        /// <summary>
        /// For example, category "3", type European and private give "ROULETTE_CREATETABLE -c3
        /// -tEuropean -P1".
        /// </summary>
        public CreateRouletteTable(string _CategoryID, RouletteType _Type, bool _Private, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
            : base(string.Format("ROULETTE_CREATETABLE -c{0} -t{1} -P{2}", _CategoryID, _Type, _Private ? 1 : 0), null, _Failed, _Cancel, true)
        {
            // The closure reads m_Table only when invoked, so it sees the value ResponseParser
            // stored.
            Success = () => { if (_Success != null) _Success(m_Table); };
        }
        #region Parsers

        public override void ResponseParser(XContainer _Packet)
        {
            try
            {
                XElement nodeResponse = _Packet.SelectSingleElement("/R/R");
                // With no /R/R node, this method sets neither IsOK nor ErrorMSG.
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
                            // parse table
                            m_Table = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/TABLE"), false);
                            // A null table counts as a format error, so IsOK is never set with an
                            // empty result.
                            if (m_Table == null)
                            {
                                throw new Exception("Error in ROULETTE_CREATETABLE: can't parse table, null value is returned");
                            }
                            IsOK = true;
                        }
                    }
                    else
                    {
                        throw new Exception("Error in ROULETTE_CREATETABLE response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch(Exception ex)
            {
                Print.LogException(ex);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
            
        }
        #endregion
    }
}
