/*
 * Sends BLACKJACK_LEAVE for a desk and uses the given callback directly as the success handler.
 */
using System;

namespace Network.Packets
{
    public class LeaveBlackjackDesk : Packet
    {
      public LeaveBlackjackDesk(ulong _DeskId, Action _Success ) : base(string.Format("BLACKJACK_LEAVE -d{0}", _DeskId),true,true)
      {
        Success = _Success;
      }
    }
}
