/*
 * Sends RECOVERMARATHONDAY with the marathon id after -c and the day after -d. On an OK reply it
 * parses the MARATHON_CAMP node into a MarathonBonus for the caller's success action. The
 * constructor passes null as the base success action and sets its own Success instead, because
 * that callback needs m_Desc, which only ResponseParser fills. Failures reach _Failed through the
 * base class.
 */
using System.Xml.Linq;
using System;

namespace Network.Packets
{
    public class RecoverMarathonBonus : Packet
    {
        /// <summary>
        /// Holds the parsed bonus after an OK reply, and is null before one.
        /// </summary>
        MarathonBonus m_Desc;

        public RecoverMarathonBonus(int _MarathonID, int _Day, Action<MarathonBonus> _Success, Action<string> _Failed)
            : base(string.Format("RECOVERMARATHONDAY -c{0} -d{1}", _MarathonID, _Day), null, _Failed, null, true)
        {
            // A null _Success is accepted, and the parsed bonus is then dropped.
            Success = () => {
                if (null != _Success)
                    _Success(m_Desc);
            };
        }

        public override void ResponseParser(XContainer _Packet)
        {
            try
            {
                XElement responseElem = _Packet.SelectSingleElement("/R/R");
                if (null != responseElem)
                {
                    XAttribute responseCode = responseElem.Attribute("CODE");
                    if (null != responseCode)
                    {
                        // An ERROR reply copies the server's MSG text into ErrorMSG unchanged.
                        if (responseCode.Value == "ERROR")
                        {
                            ErrorMSG = responseElem.GetStrAttr("MSG");
                        }
                        else if (responseCode.Value == "OK")
                        {
                            // IsOK is assigned only after MarathonBonus.Parse returns, so an
                            // exception thrown during parsing leaves it unset.
                            m_Desc = MarathonBonus.Parse(_Packet.SelectSingleElement("/R/P/MARATHON_CAMP"));
                            IsOK = true;
                        }
                    }
                    else
                    {
                        throw new System.Exception("Error in RECOVERMARATHONDAY response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (System.Exception e)
            {
                // Whatever the cause, the error text becomes the localized invalid-format message.
                Print.LogException(e);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }
    }
}
