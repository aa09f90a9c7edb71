/*
 * Sends BRAWL_SELECTCARD with a desk and a card position. On success the callback receives the
 * position that was sent, not a value read from the reply.
 */
using System;

namespace Network.Packets
{
    public class PokerCardTransfer : Packet
    {
        public PokerCardTransfer(ulong _TableID, int _Position, Action<int> _Success, Action<string> _Failed, Action _Cancel)
            : base("BRAWL_SELECTCARD -d{0} -p{1}".Fmt(_TableID, _Position), null, _Failed, _Cancel)
        {
            Success = () =>
                      {
                          if (_Success != null)
                          {
                              _Success(_Position);
                          }
                      };
        }
    }
}
