/*
 * Sends SLOTS_LEAVE for one table, with -d carrying the table ID; the callbacks go to Packet
 * unchanged.
 */
using System;

namespace Network.Packets {
    /// <summary>
    /// Packet for SLOTS_LEAVE
    /// </summary>
    public class LeaveSlotsTable : Packet {
        public LeaveSlotsTable(ulong _TableID, Action _Success, Action<string> _Failed, Action _Cancel)
            : base(string.Format("SLOTS_LEAVE -d{0}", _TableID), _Success, _Failed, _Cancel, true) {

        }
    }

}
