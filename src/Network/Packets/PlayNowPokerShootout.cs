/*
 * Sends TN_PLAYNOW with the desk type's numeric value as -t, and the base class parses the desk
 * named in the reply.
 */
using System;

namespace Network.Packets
{
    public class PlayNowPokerShootout : PlayNowPokerTournamentBase
    {
        public PlayNowPokerShootout(DeskType _DeskType, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
            : base("TN_PLAYNOW -t{0}".Fmt((int)_DeskType), _Success, _Failed, _Cancel)
        {}
    }
}
