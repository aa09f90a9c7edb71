/*
 * Requests an immediate tournament seat with "TN_PLAYNOW -t10 -b" plus the buy-in, and the base
 * class parses the returned desk.
 */
using System;

namespace Network.Packets
{
    public class PlayNowPokerBoost : PlayNowPokerTournamentBase
    {
        public PlayNowPokerBoost(long _BuyIn, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
            : base("TN_PLAYNOW -t10 -b{0}".Fmt(_BuyIn), _Success, _Failed, _Cancel)
        {}
    }
}
