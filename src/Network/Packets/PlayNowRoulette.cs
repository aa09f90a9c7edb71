/*
 * Requests a quick seat at a table of the given wheel type. The reply's table is read in
 * ParseData, and the failure callback receives an ErrorType rather than text.
 */
namespace Network.Packets
{
    using System;
    using System.Xml.Linq;

    public class PlayNowRoulette : Packet
    {
        private TableInfo m_TableInfo;

        public PlayNowRoulette(RouletteType _Type, Action<TableInfo> _Success, Action<Packet.ErrorType> _Failed, Action _Cancel) : base($"ROULETTE_PLAYNOW -t{_Type.ToString()}", null, _Failed, _Cancel, true)
        {
            base.Success = () => {
                if (_Success != null)
                {
                    _Success(this.m_TableInfo);
                }
            };
        }

        protected override void ParseData(XContainer _Packet)
        {
            this.m_TableInfo = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/TABLE"), false);
        }
    }
}
