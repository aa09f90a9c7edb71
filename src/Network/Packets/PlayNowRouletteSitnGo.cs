/*
 * Asks for a quick seat in a sit'n'go roulette game for a category. On CODE OK, ResponseParser
 * stores the table from /R/P/TABLE, and the success closure passes it on when invoked. CODE ERROR
 * stores the server's MSG. A missing CODE throws inside the try and becomes a localized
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
    public class PlayNowRouletteSitnGo : Packet
    {
        #region members-locals
        private TableInfo m_TableInfo;
        #endregion
        #region Constructors
        public PlayNowRouletteSitnGo(string _CategoryID, Action<TableInfo> _Success, Action<string> _Failed,
            Action _Cancel) : base(string.Format("ROULETTE_TN_PLAYNOW -c{0}", _CategoryID), null, _Failed, _Cancel, true)
        {
            Success = () =>
            {
                if (_Success != null)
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
                            // IsOK is set even if Parse returns null, in which case the callback
                            // receives null.
                            m_TableInfo = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/TABLE"), false);

                            IsOK = true;
                        }
                    }
                    else
                    {
                        throw new Exception("Error in ROULETTE_TN_PLAYNOW response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (Exception ex)
            {
                Print.LogException(ex);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }
    }
}
