/*
 * Opens a roulette table for watching and can also reserve a seat at it in the same request.
 * ResponseParser stores the table from /R/P/TABLE on CODE OK, and the success closure passes it on
 * when invoked. CODE ERROR stores the server's MSG. A missing CODE throws and becomes a localized
 * invalid-format message.
 */
#region using

using System;
using Network.Packets;
using System.Xml.Linq;
using UnityEngine;

#endregion

namespace Network.Packets
{
    public class ObserveRouletteTable : Packet
    {
        #region members-locals
        private TableInfo m_TableInfo;
        #endregion
        #region Constructors
        public ObserveRouletteTable(ulong _TableID, bool _Reserve, int? _Place, Action<TableInfo> _Success, Action<string> _Failed,
            Action _Cancel) : base(string.Format("ROULETTE_OBSERVE -d{0}", _TableID) + GetReserveCmd(_Reserve, _Place), null, _Failed, _Cancel, true)
        {
            Success = () =>
            {
                if(_Success != null)
                {
                    _Success(m_TableInfo);
                }
            };
        }
        #endregion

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
                            // IsOK is set even if Parse returns null, in which case the success
                            // callback receives null.
                            m_TableInfo = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/TABLE"), false);

                            IsOK = true;
                        }
                    }
                    else
                    {
                        throw new Exception("Error in OBSERVE response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (Exception ex)
            {
                Print.LogException(ex);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }
        /// <summary>
        ///  Get additional command for RESERVE seat at new table by player
        /// </summary>
        private static string GetReserveCmd(bool _Reserve, int? _Place)
        {
            // For example, reserving seat 4 gives " -r1 -p4", and reserving with no seat gives "
            // -r1". Without reserving, the result is empty and _Place is ignored.
            return _Reserve ? " -r1" + (_Place.HasValue ? string.Format(" -p{0}", _Place) : string.Empty) : string.Empty;
        }
    }
}
