/*
 * Sends TN_PLAYNOW with just a -b buy-in and no -t option, and the base class reports the desk
 * parsed from the reply.
 */
using System;

namespace Network.Packets
{
    public class PlayNowPokerSitnGo : PlayNowPokerTournamentBase
    {
        public PlayNowPokerSitnGo(long _BuyIn, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
            : base("TN_PLAYNOW -b{0}".Fmt(_BuyIn), _Success, _Failed, _Cancel)
        {}
    }
}
