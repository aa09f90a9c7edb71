using System;
using System.Xml.Linq;

namespace Network.Packets {
    /// <summary>
    /// Packet for SLOTS_SHOWTABLE
    /// </summary>
    public class ShowSlotsTable : Packet {

        #region Variables

        private TableInfo m_Table;

        #endregion

        #region Constructors

        public ShowSlotsTable(ulong _TableID, Action<TableInfo> _Success, Action<string> _Failed)
            : base(string.Format("SLOTS_SHOWTABLE -d{0}", _TableID), null, _Failed, null, true) {
            this.Success = () => { if (_Success != null) _Success(m_Table); };
        }

        #endregion

        #region Packet Implementations

        /// <summary>
        /// SLOTS_SHOWTABLE response parser. Response format:
        /// 
        /// public void Succes()  {
        ///     var xml = @"<R EL=""4220305279"">  
        ///         <RD DID=""1234/>  
        ///         <R CODE=""ERROR"" MSG=""Error. P31 Slots. SLOTS_SHOWTABLE. Desk not found"" />  
        ///     </R>";
        ///     
        ///     ProceedPacket(xml);  
        /// }
        /// 
        /// public void Succes()  {
        ///     var xml = @"<R EL=""4220305279"">  
        ///         <RD DID=""1234"" />  
        ///         <R CODE=""OK"" />
        ///         <P ZL=""1402"">    
        ///             <TABLE O=""1"" MO=""3"" RL=""1"" IG=""2""  PL=""5"" rPLUS=""0"" AVG=""0"" C=""EUR"" F=""0"" PLR=""1388.000"" GAME=""QUEENOFTHENILE"" TYPE=""REAL"" L=""1"" LR=""2801.400"">      
        ///                 <PLAYERS>        
        ///                     <PLAYER N=""Player5"" C=""EUR"" PP=""0"" UW=""98.000"" T=""1460014539"">          
        ///                         <R TYPE=""SPIN"" DEALID=""999090993"" ICON=""FFFOO"" TP=""0.000"" WP=""0.000""/>        
        ///                     </PLAYER>        
        ///                     <PLAYER N=""Player6"" C=""EUR"" PP=""79.000"" UW=""38.000"" T=""1460013373"">          
        ///                         <R TYPE=""SPIN"" DEALID=""999089192"" ICON=""FFFFO"" TP=""0.000"" WP=""0.000""/>        
        ///                     </PLAYER>      
        ///                 </PLAYERS>    
        ///             </TABLE>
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
                            // This response nests the table under TABLE rather than DESK.
                            m_Table = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/TABLE"), false);

                            // IsOK is set even if TABLE is absent, so Success may receive null.
                            this.IsOK = true;
                        }
                    } else {
                        //something wrong with response format
                        throw new Exception("Error in SLOTS_SHOWTABLE response format: Cant find 'CODE' attribute in R node");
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
