/*
 * Requests one roulette table by ID with a ROULETTE_SHOWTABLE command, for example
 * "ROULETTE_SHOWTABLE -d42" for table 42, and reads the XML reply. ResponseParser checks the CODE
 * attribute of /R/R: ERROR copies the server's MSG into ErrorMSG, and OK parses /R/P/TABLE into
 * m_Table and sets IsOK. The Success callback reads m_Table only when invoked, so it passes on
 * whatever ResponseParser stored.
 */
#region using

using System;
using Network.Packets;
using System.Xml.Linq;
using UnityEngine;

#endregion

namespace Network.Packets
{
    public class ShowRouletteTable : Packet
    {
        #region members-locals
        /// <summary>
        /// Set only by an OK response; it can still be null after one.
        /// </summary>
        private TableInfo m_Table;
        #endregion
        #region Constructors

        /// <summary>
        /// No cancel handler is passed to the base.
        /// </summary>
        public ShowRouletteTable(ulong _TableID, Action<TableInfo> _Success, Action<string> _Failed) 
            : base(string.Format("ROULETTE_SHOWTABLE -d{0}", _TableID), null, _Failed, null, true)
        {
            Success = () =>
            {
                if(_Success != null)
                {
                    _Success(m_Table);
                }
            };
        }
        #endregion
        #region Parsers

        public override void ResponseParser(XContainer _Packet)
        {
            try
            {
                // A missing response node leaves the packet neither OK nor failed.
                XElement nodeResponse = _Packet.SelectSingleElement("/R/R");
                if (nodeResponse != null)
                {
                    XAttribute codeAttr = nodeResponse.Attribute("CODE");
                    if (codeAttr != null)
                    {
                        // A CODE other than ERROR or OK sets neither IsOK nor ErrorMSG.
                        if (codeAttr.Value == "ERROR")
                        {
                            ErrorMSG = nodeResponse.GetStrAttr("MSG");
                        }
                        else if (codeAttr.Value == "OK")
                        {
                            // IsOK is set even if the table parses to null.
                            m_Table = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/TABLE"), false);

                            IsOK = true;
                        }
                    }
                    else
                    {
                        // Thrown inside the try, so the catch below turns a missing CODE into the
                        // generic format error.
                        throw new Exception("Error in ROULETTE_SHOWTABLE response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and replaced by the generic localized error.
                Print.LogException(ex);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }
        #endregion
    }
}
