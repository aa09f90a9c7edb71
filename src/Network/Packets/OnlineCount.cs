/*
 * Asks the server for the online player count with GETONLINECOUNT and passes the VALUE of the
 * ONLINECOUNT node to the caller's action. ResponseParser stores the number in m_Count, and the
 * Success callback built in the constructor reads it. A missing count node is treated as a format
 * error, not as zero.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class OnlineCount : Packet
    {
        /// <summary>
        /// Stays 0 unless an OK reply with an ONLINECOUNT node has been parsed.
        /// </summary>
        int m_Count = 0;

        public OnlineCount(Action<int> _Success)
            : base("GETONLINECOUNT", true, true)
        {
            // A null _Success is allowed, and the count is then not passed on.
            Success = () => {
                if (null != _Success)
                    _Success(m_Count);
            };
        }

        public override void ResponseParser(XContainer _Packet)
        {
            try
            {
                // A reply without /R/R sets nothing, so IsOK and ErrorMSG keep their earlier
                // values.
                XElement responseElem = _Packet.SelectSingleElement("/R/R");
                if (null != responseElem)
                {
                    XAttribute responseCode = responseElem.Attribute("CODE");
                    if (null != responseCode)
                    {
                        if (responseCode.Value == "ERROR")
                        {
                            ErrorMSG = responseElem.GetStrAttr("MSG");
                        }
                        else if (responseCode.Value == "OK")
                        {
                            XElement countElem = _Packet.SelectSingleElement("/R/P/ONLINECOUNT");
                            // An OK reply without a count node fails here, so the caller never
                            // gets a count of 0 that the server did not send.
                            if(countElem == null)
                            {
                                throw new System.Exception("Error in GETONLINECOUNT response format: Cant find 'ONLINECOUNT' node");
                            }

                            // IsOK is set only after the count has been read, so a failing read
                            // leaves IsOK unset.
                            m_Count = countElem.GetIntAttr("VALUE");
                            IsOK = true;
                        }
                    }
                    else
                    {
                        // Like the missing-node case above, this goes to the local catch and ends
                        // as the generic format message.
                        throw new System.Exception("Error in GETONLINECOUNT response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (System.Exception e)
            {
                // Both deliberate throws and parse errors are logged and replaced by the same
                // localized invalid-format text.
                Print.LogException(e);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }
    }
}
