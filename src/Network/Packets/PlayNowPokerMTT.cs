/*
 * Requests an immediate seat with the bare MTT_PLAYNOW command, and the base class parses the
 * returned desk.
 */
using System;

namespace Network.Packets
{
    public class PlayNowPokerMTT : PlayNowPokerTournamentBase
    {
        public PlayNowPokerMTT(Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
            : base("MTT_PLAYNOW", _Success, _Failed, _Cancel)
        {}
    }
}
