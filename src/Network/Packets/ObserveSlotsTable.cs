using System;
using System.Xml.Linq;

namespace Network.Packets {

    /// <summary>
    /// Packet for SLOTS_OBSERVE
    /// </summary>
    public class ObserveSlotsTable : Packet {

        #region Variables

        private TableInfo m_TableInfo;

        #endregion

        #region Constructors

        public ObserveSlotsTable(ulong _TableID, bool _Reserve, int? _Place, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
            : base(string.Format("SLOTS_OBSERVE -d{0}", _TableID) + GetReserveCmd(_Reserve, _Place), null, _Failed, _Cancel, true) {
            this.Success = () => { if (_Success != null) _Success(m_TableInfo); };
        }

        #endregion

        #region Packet Implementations

        /// <summary>
        /// SLOTS_OBSERVE response parser. Response format:
        /// 
        /// public void Succes()  {
        ///     var xml = @"<R EL=""2601963917"">  
        ///         <RD DID=""3316""/>  
        ///         <R CODE=""ERROR"" MSG=""Error. P31 Slots. SLOTS_OBSERVE. Desk not found"" />  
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
        ///             <DESK O=""3"" MO=""3"" RL=""1"" RH=""11""  IG=""1"" PL=""5"" PLUS=""100"">    
        ///                 <PLAYERS>      
        ///                     <PLAYER PID=""902"" N=""Player2"" C=""EUR"" PP=""1740"" UW=""1140"" T=""1426668387""/>    
        ///                     <PLAYER PID=""903"" N=""Player3"" C=""EUR"" PP=""1350"" UW=""1520"" T=""1426668387"">      
        ///                         <R TYPE=""RESERVED"" T=""1426754130"" VT=""60"" VALUE=""100"" P=""0""/>    
        ///                     </PLAYER>    
        ///                     <PLAYER PID=""901"" N=""Player1"" C=""EUR"" PP=""820"" UW=""1140"" T=""1426668387""/>    
        ///                     <PLAYER PID=""920"" N=""Player4"" C=""EUR"" PP=""100"" UW=""0"" T=""1426668387""/>
        ///                 </PLAYERS>  
        ///             </DESK>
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
                            m_TableInfo = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/DESK"), false);

                            // Success is reported only when the DESK parsed; otherwise the packet
                            // is neither OK nor carrying a message.
                            this.IsOK = (m_TableInfo != null);
                        }
                    } else {
                        //something wrong with response format
                        throw new Exception("Error in OBSERVE response format: Cant find 'CODE' attribute in R node");
                    }
                }
            } catch (Exception ex) {
                Print.LogException(ex);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }

        #endregion

        #region private

        private static string GetReserveCmd(bool _Reserve, int? _Place) {
            // -p is sent only together with -r1; a place given without a reserve is dropped.
            return _Reserve ? " -r1" + (_Place.HasValue ? string.Format(" -p{0}", _Place) : string.Empty) : (string.Empty);
        }

        #endregion

    }

}
