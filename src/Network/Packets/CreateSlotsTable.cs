using System;
using System.Xml.Linq;

namespace Network.Packets {

    /// <summary>
    /// Packet for SLOTS_CREATETABLE
    /// </summary>
    public class CreateSlotsTable : Packet {

        #region Variables

        private TableInfo m_TableInfo;

        #endregion

        #region Constructors

        public CreateSlotsTable(SlotsType _SlotsType, string _CategoryID, Action<TableInfo> _Success = null, Action<string> _Failed = null, Action _Cancelled = null)
            : base(string.Format("SLOTS_CREATETABLE -c{0} -t{1}", _CategoryID, (int)_SlotsType), null, _Failed, _Cancelled, true) {
            this.Success = () => { if (_Success != null) _Success(m_TableInfo); };
        }

        #endregion

        #region Packet Implementations

        /// <summary>
        /// SLOTS_CREATETABLE response parser. Response format:
        /// 
        /// public void Succes()  {
        ///     var xml = @"<R>
        ///       <R CODE=""ERROR"" MSG=""You must have at least 1000 in order to create a table.""/>
        ///     </R>";
        ///     
        ///     ProceedPacket(xml);  
        /// }
        /// 
        /// public void Succes()  {
        ///     var xml = @"<R EL=""776325895"">
        ///       <RD/>
        ///       <R CODE=""OK"" />
        ///       <P ZL=""362"">
        ///         <DESK ID=""781017202"" NAME=""ï¿½Î‚ was ï"" S=""0"" O=""0"" MO=""3"" RL=""1"" RH=""11"" IG=""1"" PL=""3"" PLUS=""0"" AVG=""0"" TP=""5"" NP=""5"" 
        ///         TC=""EUR"" TSC=""100"" CID=""2"" SNF=""0"" BL=""500"" JK=""10"" rJO=""30"" JO=""1020162892"" />
        ///       </P>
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
                            // TableInfo.Parse gets true here, unlike join and observe. IsOK is set
                            // even if the DESK node is missing, so Success may receive null.
                            m_TableInfo = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/DESK"), true);

                            this.IsOK = true;
                        }
                    } else {
                        //something wrong with response format
                        throw new Exception("Error in SLOTS_CREATETABLE response format: Cant find 'CODE' attribute in R node");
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
