/*
 * Requests BACCARAT_STATS for a desk. ParseData stores a BaccaratStatInfo built from R/P/STATS in
 * m_Stat, and the Success wrapper hands that stored value to a non-null caller callback.
 */
using System.Xml.Linq;

namespace Network.Packets
{
    public class BaccaratStat : Packet
    {
        private BaccaratStatInfo m_Stat = null;

        public BaccaratStat(ulong _DeskID, System.Action<BaccaratStatInfo> _Success, System.Action<string> _Failed)
            : base(string.Format("BACCARAT_STATS -d{0}", _DeskID),
                null, _Failed, null, true)
        {
            this.Success = () =>
            {
                if (_Success != null)
                    _Success(this.m_Stat);
            };
        }

        protected override void ParseData(XContainer _Packet)
        {
            // The success wrapper reads m_Stat, so the callback receives null unless this method
            // has run first.
            this.m_Stat = new BaccaratStatInfo(_Packet.SelectSingleElement("R/P/STATS"));
        }
    }
}
