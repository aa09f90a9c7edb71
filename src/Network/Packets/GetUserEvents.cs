/*
 * Asks the server for the player's pending events with GETUSEREVENTS and sends each returned EVENT
 * element to NetUtils.ProcessEvent. The offline flag given to the constructor goes along with
 * every event. ResponseParser stores the EVENT nodes in a field, and the Success callback built in
 * the constructor later walks them, so a parsed OK reply has to come before Success runs.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Network.Packets
{
    public class GetUserEvents : Packet
    {
        /// <summary>
        /// Assigned only by an OK reply, so it stays null until one has been parsed.
        /// </summary>
        private IEnumerable<XElement> m_EventsNodes;

        public GetUserEvents(bool _Offline)
            : base("GETUSEREVENTS", true, true)
        {
            // The offline flag is captured once here and passed unchanged with every event node.
            Success = () => {
                foreach (XElement eventNode in m_EventsNodes)
                    NetUtils.ProcessEvent(_Offline, eventNode);
            };
        }

        public override void ResponseParser(XContainer _Packet)
        {
            try
            {
                // With no /R/R node nothing is assigned, so IsOK and ErrorMSG keep whatever values
                // they already had.
                XElement responseElem = _Packet.SelectSingleElement("/R/R");
                if (null != responseElem)
                {
                    XAttribute responseCode = responseElem.Attribute("CODE");
                    if (null != responseCode)
                    {
                        // CODE values other than ERROR and OK fall through and set neither
                        // ErrorMSG nor IsOK.
                        if (responseCode.Value == "ERROR")
                        {
                            ErrorMSG = responseElem.GetStrAttr("MSG");
                        }
                        else if (responseCode.Value == "OK")
                        {
                            m_EventsNodes = _Packet.SelectElements("/R/P/EVENTS/EVENT");
                            IsOK = true;
                        }
                    }
                    else
                    {
                        // Thrown on purpose so that the catch below turns a CODE-less reply into
                        // the generic format message.
                        throw new System.Exception("Error in GETUSEREVENTS response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any exception in the block ends here, and IsOK stays unset because its
                // assignment comes after the step that failed.
                Print.LogException(e);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }
    }
}
