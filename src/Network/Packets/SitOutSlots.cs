using System;
using System.Xml.Linq;

namespace Network.Packets {

    /// <summary>
    /// Packet for SLOTS_SITOUT
    /// </summary>
    public class SitOutSlots : Packet {

        #region Variables

        private int m_Timeout;

        #endregion

        #region Constructors

        public SitOutSlots(ulong _TableID, Action<int> _Success, Action<string> _Failed, Action _Cancel)
            : base(string.Format("SLOTS_SITOUT -d{0}", _TableID), null, _Failed, _Cancel, true) {
            this.Success = () => { if (_Success != null) _Success(m_Timeout); };
        }

        #endregion

        #region Packet Implementations

        /// <summary>
        /// SLOTS_SITOUT response parser. Response format:
        /// 
        /// var xml = @"<R EL=""1128347617"">  
        ///     <RD DID=""3316""/>  
        ///     <R CODE=""ERROR"" MSG=""Error. P31 Slots. SITOUT. Invalid state: You have already sit out. "" />  
        /// </R>";
        /// 
        /// var xml = @"<R EL=""3119439682"">  
        ///     <RD DID=""3316"" />  
        ///     <R CODE=""OK"">    
        ///         <SITOUT TIME=""59"" />  
        ///     </R>
        /// </R>";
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
                            // SITOUT sits inside the OK R node.
                            XElement sitOutNode = rNode.SelectSingleElement("/SITOUT");
                            // TIME defaults to 60 seconds when absent.
                            this.m_Timeout = sitOutNode.GetIntAttr("TIME", 60);

                            this.IsOK = true;
                        }
                    } else {
                        //something wrong with response format
                        throw new Exception("Error in SITOUT response format: Cant find 'CODE' attribute in R node");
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
