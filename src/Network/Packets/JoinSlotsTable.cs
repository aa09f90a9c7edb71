using System;
using System.Xml.Linq;

namespace Network.Packets {

    /// <summary>
    /// Packet for SLOTS_JOIN
    /// </summary>
    public class JoinSlotsTable : Packet {

        #region Variables

        private TableInfo m_TableInfo;

        #endregion

        #region Constructors

        public JoinSlotsTable(ulong _TableID, int? _Place, long _Amount, bool _AutoRebuy, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
            : base(string.Format("SLOTS_JOIN -d{0} -m{1} -r{2}", _TableID, _Amount, _AutoRebuy ? 1 : 0) + (_Place.HasValue ? string.Format(" -p{0}", _Place) : string.Empty), null, _Failed, _Cancel, true) {
            this.Success = () => { if (_Success != null) _Success(m_TableInfo); };
        }

        #endregion

        #region Packet Implementations

        /// <summary>
        /// SLOTS_JOIN response parser. Response format:
        /// 
        /// public void Succes()  {
        ///     var xml = @"<R EL=""3226335125"">  
        ///         <RD DID=""3097""/>  
        ///         <R CODE=""ERROR"" MSG=""Error. P31 Slots. SLOTS_JOIN. You are not buy-in: -b18420 &gt; 38 "" />  
        ///         <P ZL=""101"">    
        ///             <DESK S=""0"" O=""0"" MO=""3"" RL=""1"" RH=""61""  IG=""1"" PL=""1"" PLUS=""9999"" AVG=""43100"">    
        ///                 <PLAYERS>      
        ///                     <PLAYER PID=""901"" N=""Player1"" C=""EUR"" PP=""600"" UW=""600"" T=""1440170395""/>    
        ///                 </PLAYERS>  
        ///             </DESK>
        ///         </P>  
        ///     </R>";
        ///     
        ///     ProceedPacket(xml);  
        /// }
        /// 
        /// public void Succes()  {
        ///     var xml = @"<R EL=""3226335125"">  
        ///         <RD DID=""3097"" />  
        ///         <R CODE=""OK"" />
        ///         <P ZL=""101"">    
        ///             <DESK S=""0"" O=""0"" MO=""3"" RL=""1"" RH=""61""  IG=""1"" PL=""1"" PLUS=""9999"" AVG=""43100"">    
        ///                 <PLAYERS>      
        ///                     <PLAYER PID=""901"" N=""Player1"" C=""EUR"" PP=""600"" UW=""600"" T=""1440170395""/>    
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
                            // Unlike create, a join counts as OK only when a DESK was parsed.
                            m_TableInfo = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/DESK"), false);

                            this.IsOK = (m_TableInfo != null);
                        }
                    } else {
                        //something wrong with response format
                        throw new Exception("Error in SLOTS_JOIN response format: Cant find 'CODE' attribute in R node");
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
