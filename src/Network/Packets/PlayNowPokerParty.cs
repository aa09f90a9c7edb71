/*
 * Requests an immediate seat with "BRAWL_PLAYNOW -b" plus the small blind, using the base overload
 * whose failure callback takes an ErrorType.
 */
using System;

namespace Network.Packets
{
    public class PlayNowPokerParty : PlayNowPokerTournamentBase
    {
        public PlayNowPokerParty(long _SmallBlind, Action<TableInfo> _Success, Action<Packet.ErrorType> _Failed, Action _Cancel)
            : base("BRAWL_PLAYNOW -b{0}".Fmt(_SmallBlind), _Success, _Failed, _Cancel)
        {}
    }
}
