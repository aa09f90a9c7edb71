#region using

using System;
using Network.Packets;
using System.Xml.Linq;

#endregion

namespace Network.Packets
{
    /// <summary>
    /// Lists tables; GenerateTablesList joins type names with commas.
    /// </summary>
    public class ShowRouletteTables : Packet
    {
        #region members-locals

        private TableInfo[] m_Tables;
        #endregion
        #region Utils
        private static string GenerateTablesList(RouletteType[] _Types)
        {
            string[] names = new string[_Types.Length];
            for(var i = 0; i < _Types.Length; ++i)
            {
                names[i] = _Types[i].ToString();
            }
            // Example: two types A and B give "A,B"; an empty array gives an empty string.
            return string.Join(",", names);
        }
        #endregion
        #region Parsers

        public override void ResponseParser(XContainer _Packet)
        {
            try
            {
                // Without /R/R neither IsOK nor ErrorMSG is set.
                XElement nodeResponse = _Packet.SelectSingleElement("/R/R");
                if (nodeResponse != null)
                {
                    XAttribute codeAttr = nodeResponse.Attribute("CODE");
                    if (codeAttr != null)
                    {
                        if (codeAttr.Value == "ERROR")
                        {
                            ErrorMSG = nodeResponse.GetStrAttr("MSG");
                        }
                        else if (codeAttr.Value == "OK")
                        {
                            // Reads every TABLE under /R/P/TABLES.
                            m_Tables = TableInfo.ParseAll(_Packet.SelectElements("/R/P/TABLES/TABLE"));
                            IsOK = true;
                        }
                    }
                    else
                    {
                        throw new Exception("Error in SHOWTABLES response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged, then shown as the generic invalid-format message.
                Print.LogException(ex);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }
        #endregion
    }
}
