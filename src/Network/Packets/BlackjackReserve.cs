/*
 * Sends BLACKJACK_RESERVE for a desk, adding -p only when a place is given; the success wrapper
 * tolerates a null callback.
 */
using System;

namespace Network.Packets
{
    public class BlackjackReserve : Packet
    {
      public BlackjackReserve(ulong _DeskID, int? _Place, Action _Success, Action<string> _Failed, Action _Cancel) 
        : base(string.Format("BLACKJACK_RESERVE -d{0}", _DeskID) + (_Place.HasValue ? string.Format(" -p{0}", _Place) : string.Empty), null, _Failed, _Cancel)
      {
        Success = () => { if (_Success != null) _Success(); };
      }
    }
}
