/*
 * Sends INVITEBUDDY with the player id after -p and the table id after -d, e.g. player 5 and table
 * 9 give "INVITEBUDDY -p5 -d9".
 */
using System;

namespace Network.Packets
{
    public class InviteBuddy : Packet
    {
        public InviteBuddy(ulong _PlayerID,
                           ulong _TableID,
                           Action _Success,
                           Action<string> _Failed)
            : base(string.Format("INVITEBUDDY -p{0} -d{1}", _PlayerID, _TableID), _Success, _Failed)
        {
        }
    }
}
