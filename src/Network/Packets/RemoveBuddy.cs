/*
 * Sends REMOVEBUDDY with the player id after -p, and passes the success, failure and cancel
 * actions to the base class.
 */
using System;

namespace Network.Packets
{
    public class RemoveBuddy : Packet
    {
        public RemoveBuddy(ulong _ID,
                           Action _Success,
                           Action<string> _Failed,
                           Action _Cancel)
            : base(string.Format("REMOVEBUDDY -p{0}", _ID), _Success, _Failed, _Cancel, true)
        {
        }
    }
}
