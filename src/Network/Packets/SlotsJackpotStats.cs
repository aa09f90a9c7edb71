using System;
using System.Xml.Linq;

namespace Network.Packets {
    /// <summary>
    /// Packet for SLOTS_JACKPOT_STATS
    /// </summary>
    public class SlotsJackpotStats : Packet {

        #region Variables

        private SlotsJackpotInfo m_JackpotInfo;

        #endregion

        #region Constructors

        public SlotsJackpotStats(string _CategoryID, SlotsType _SlotsType, Action<SlotsJackpotInfo> _Success, Action<string> _Failed = null, Action _Cancelled = null)
            : base(string.Format("SLOTS_JACKPOT_STATS -c{0} -t{1} -l20", _CategoryID, (int)_SlotsType), null, _Failed, _Cancelled, true) {
            this.Success = () => { if (_Success != null) _Success(m_JackpotInfo); };
        }

        #endregion

        #region Packet Implementations

        /// <summary>
        /// SLOTS_JACKPOT_STATS response parser. Response format:
        /// 
        /// public void Succes()  {
        ///     var xml = @"<R EL=""2601963917"">  
        ///         <RD DID=""3316""/>  
        ///         <R CODE=""ERROR"" MSG=""SLOTS_JACKPOT_STATS error. Not supported: -c280 "" />  
        ///     </R>";
        ///     
        ///     ProceedPacket(xml);  
        /// }
        /// 
        /// public void Succes()  {
        ///     var xml = @"<R EL=""554150889"">  
        ///         <RD DID=""3316"" />  
        ///         <R CODE=""OK"" />
        ///         <P>    
        ///             <JACKPOT R=""0.00000"" E=""0.00011"" F=""1281"" >      
        ///                 <ROW D=""1424884584"" P=""2980456"" />      
        ///                 <ROW D=""1424543007"" P=""1928427"" />      
        ///                 <ROW D=""1424543002"" P=""1927341"" />      
        ///                 <ROW D=""1424283081"" P=""2656201"" />      
        ///                 <ROW D=""1424283078"" P=""1033223"" />    
        ///             </JACKPOT>  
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
                            XElement jackpotNode = _Packet.SelectSingleElement("/R/P/JACKPOT");
                            // A missing JACKPOT still counts as OK, and Success then receives
                            // null.
                            if (jackpotNode != null)
                                m_JackpotInfo = new SlotsJackpotInfo(jackpotNode);

                            this.IsOK = true;
                        }
                    } else {
                        //something wrong with response format
                        throw new Exception("Error in SLOTS_JACKPOT_STATS response format: Cant find 'CODE' attribute in R node");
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
