/*
 * Sends INSTANTBUILDCOLLECTION and, on an OK reply, builds a Collection from the COLLECTION node
 * and passes it to the caller's success action. Failures go straight to the _Failed action given
 * to the base constructor. The success action is wrapped here because it needs the parsed
 * collection, which exists only after ResponseParser has run. The base class gets null in place of
 * a plain success action and null for cancel.
 */
using System.Xml.Linq;
using System;

namespace Network.Packets
{
    public class InstantBuildCollection : Packet
    {
        /// <summary>
        /// Assigned only in the OK branch of ResponseParser, and null before that.
        /// </summary>
        private Collection m_Collection;

        public InstantBuildCollection(Action<Collection> _Success,
                                      Action<string> _Failed)
            : base(string.Format("INSTANTBUILDCOLLECTION"),
                   null,
                   _Failed,
                   null,
                   true)
        {
            // A null _Success is allowed, and the parsed collection is then simply dropped.
            Success = () => {
                if (null != _Success)
                    _Success(m_Collection);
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
                        if (responseCode.Value == "ERROR")
                        {
                            ErrorMSG = responseElem.GetStrAttr("MSG");
                        }
                        else if (responseCode.Value == "OK")
                        {
                            // If the Collection constructor throws on a malformed node, IsOK is
                            // not set and the catch below supplies the generic format message.
                            m_Collection = new Collection(_Packet.SelectSingleElement("/R/P/COLLECTION"));
                            IsOK = true;
                        }
                    }
                    else
                    {
                        // Rethrown into the local catch, so a reply that lacks CODE ends the same
                        // way as a parse failure.
                        throw new System.Exception("Error in INSTANTBUILDCOLLECTION response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (System.Exception e)
            {
                // The server's own MSG is kept only in the ERROR branch; every exception here is
                // given the localized invalid-format text instead.
                Print.LogException(e);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }
    }
}
