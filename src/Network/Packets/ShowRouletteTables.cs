/*
 * Requests a filtered list of roulette tables and hands the parsed array to the success callback.
 * The wheel types are joined into one comma-separated argument, and each flag is sent as 1 or 0.
 * No cancel callback is passed to the base. On CODE OK, every TABLE under /R/P/TABLES is parsed.
 * ERROR stores the server's MSG, and a missing CODE becomes a localized invalid-format message.
 */
#region using

using System;
using Network.Packets;
using System.Xml.Linq;

#endregion

namespace Network.Packets
{
    public class ShowRouletteTables : Packet
    {
        #region members-locals

        private TableInfo[] m_Tables;
        #endregion

        /// <summary>
        /// Lists up to _Count tables of the wheel types and category; the flags choose whether
        /// empty, full, public and private tables are listed.
        /// Example: "ROULETTE_SHOWTABLES -tEuropean,French -c3 -e1 -f0 -u1 -r1 -n20".
        /// </summary>
        public ShowRouletteTables(RouletteType[] _Types, string _CategoryID, bool _ShowEmpty, bool _ShowFull, bool _ShowPublic, bool _ShowPrivate, int _Count,
            Action<TableInfo[]> _Success, Action<string> _Failed)
            : base(string.Format("ROULETTE_SHOWTABLES -t{0} -c{1} -e{2} -f{3} -u{4} -r{5} -n{6}", GenerateTablesList(_Types), _CategoryID,
                _ShowEmpty ? 1 : 0, _ShowFull ? 1 : 0, _ShowPublic ? 1 : 0, _ShowPrivate ? 1 : 0, _Count), null, _Failed, null, true)
        {
            Success = () => { if (_Success != null) _Success(m_Tables); };
        }
        #region Utils
        private static string GenerateTablesList(RouletteType[] _Types)
        {
            // Uses the enum names. An empty array gives an empty string, so the command carries a
            // bare "-t".
            string[] names = new string[_Types.Length];
            for(var i = 0; i < _Types.Length; ++i)
            {
                names[i] = _Types[i].ToString();
            }
            return string.Join(",", names);
        }
        #endregion
        #region Parsers

        public override void ResponseParser(XContainer _Packet)
        {
            try
            {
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
                            // The array is stored as ParseAll returns it, and the success closure
                            // reads it when invoked.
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
                Print.LogException(ex);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }
        #endregion
    }
}
