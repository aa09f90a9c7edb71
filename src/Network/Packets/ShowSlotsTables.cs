using System;
using System.Xml.Linq;

namespace Network.Packets {
    /// <summary>
    /// Packet for SLOTS_LOBBY
    /// </summary>
    public class ShowSlotsTables : Packet {

        #region Variables

        private TableInfo[] m_Tables;

        #endregion

        #region Constructors

        public ShowSlotsTables(string _CategoryID, Action<TableInfo[]> _Success, Action<string> _Failed)
            : base(string.Format("SLOTS_LOBBY -c{0}", _CategoryID), null, _Failed, null, true) {
            this.Success = () => { if (_Success != null) _Success(m_Tables); };
        }

        #endregion

        #region Packet Implementations

        /// <summary>
        /// SLOTS_LOBBY response parser. Response format:
        /// 
        /// public void Succes()  {
        ///     var xml = @"<R EL=""2601963917"">  
        ///         <RD DID=""3316""/>  
        ///         <R CODE=""ERROR"" MSG=""SLOTS_LOBBY error. Not supported: -c280 "" />  
        ///     </R>";
        ///     
        ///     ProceedPacket(xml);  
        /// }
        /// 
        /// public void Succes()  {
        ///     var xml = @"<R EL=""2601963917"">  
        ///         <RD DID=""3316"" />  
        ///         <R CODE=""OK"" />
        ///         <P ZL=""195"">    
        ///             <LOBBY>      
        ///                 <DESK O=""3"" MO=""3"" RL=""1"" RH=""11""  IG=""1"" PL=""0"" PLUS=""100""/><DESK O=""3"" MO=""3"" RL=""1"" RH=""11"" IG=""1"" PL=""0"" PLUS=""0"" AVG=""0"" TP=""10"" NP=""5""/>      
        ///             </LOBBY>
        ///         </P>  
        ///     </R>";
        ///     
        ///     ProceedPacket(xml);  
        /// }
        /// </summary>
        public override void ResponseParser(XContainer _Packet) {
            try {
                XElement rNode = _Packet.SelectSingleElement("/R/R");
                if (rNode != null) {
                    XAttribute rAttribute = rNode.Attribute("CODE");
                    if (rAttribute != null) {
                        if (rAttribute.Value == "ERROR") {
                            ErrorMSG = rNode.GetStrAttr("MSG");
                        } else if (rAttribute.Value == "OK") {
                            // Lobby desks carry no ID in this response, so IDs are assigned below.
                            m_Tables = TableInfo.ParseAll(_Packet.SelectElements("/R/P/LOBBY/DESK"));
                            if(m_Tables != null) {
                                for(int i = 0; i < m_Tables.Length; i ++) {
                                    // The ID is the index within this reply, not a server table
                                    // ID, and it is only valid for this listing.
                                    m_Tables[i].ID = (ulong)i;
                                    // Every lobby entry is forced to a single place.
                                    m_Tables[i].Places = 1;
                                }
                            }

                            this.IsOK = true;
                        }
                    } else {
                        //something wrong with response format
                        throw new Exception("Error in SLOTS_LOBBY response format: Cant find 'CODE' attribute in R node");
                    }
                }
            } catch (Exception ex) {
                Print.LogException(ex);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }

        #endregion

    }

}
