/*
 * Requests a quick-seat blackjack table with no arguments; ParseData stores the parsed DESK, which
 * the success callback later receives. Failures arrive as Packet.ErrorType, not a message string.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class PlayNowBlackjack : Packet
    {
        TableInfo m_TableInfo = null;

    public PlayNowBlackjack(Action<TableInfo> _Success, Action<Packet.ErrorType> _Failed, Action _Cancel) : base("BLACKJACK_PLAYNOW",null,_Failed,_Cancel,true)
        {
            Success = () => { if (_Success != null) _Success(m_TableInfo);};
        }

    protected override void ParseData(XContainer _Packet)
    {
      m_TableInfo = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/DESK"),false);
    }
    }
}
