/*
 * Sends SLOTS_STANDUP for one table, with -d carrying the table ID; the callbacks go to Packet
 * unchanged.
 */
using System;

namespace Network.Packets {

    /// <summary>
    /// Packet for SLOTS_STANDUP
    /// </summary>
    public class StandupSlots : Packet {
        public StandupSlots(ulong _TableID, Action _Success, Action<string> _Failed, Action _Cancel)
            : base(string.Format("SLOTS_STANDUP -d{0}", _TableID), _Success, _Failed, _Cancel, true) {

        }
    }

}
