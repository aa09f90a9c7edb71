/*
 * Sends INVITEBUDDYWEEKLYTN with the player id after -p and reports the outcome through the
 * success and failure actions.
 */
using System;

namespace Network.Packets
{
    public class InviteBuddyWeeklyTn : Packet
    {
        public InviteBuddyWeeklyTn(ulong _PlayerID,
                                   Action _Success,
                                   Action<string> _Failed)
            : base(string.Format("INVITEBUDDYWEEKLYTN -p{0}", _PlayerID), _Success, _Failed)
        {
        }
    }
}
