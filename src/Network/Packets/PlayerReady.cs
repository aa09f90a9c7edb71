/*
 * Sends PLAYER_READY with the table id after -t and the check string after -c. Both callbacks are
 * optional and default to null, and no cancel action is passed.
 */
using System;

namespace Network.Packets
{
    public class PlayerReady : Packet
    {
        public PlayerReady(ulong _TableID,
                           string _CheckID,
                           Action _Success = null,
                           Action<string> _Failed = null)
            : base(string.Format("PLAYER_READY -t{0} -c{1}", _TableID, _CheckID),
                   _Success,
                   _Failed,
                   null,
                   true)
        {
        }
    }
}
