/*
 * Sends SLOTS_RETURN for one table, with -d carrying the table ID; the callbacks go to Packet
 * unchanged.
 */
using System;

namespace Network.Packets {

    /// <summary>
    /// Packet for SLOTS_RETURN
    /// </summary>
    public class SlotsReturn : Packet {
        public SlotsReturn(ulong _TableID, Action _Success, Action<string> _Failed, Action _Cancel)
            : base(string.Format("SLOTS_RETURN -d{0}", _TableID), _Success, _Failed, _Cancel, true) {

        }
    }

}
