/*
 * Sends SLOTS_NEXT for a table and a deal; table 7 with deal 42 produces SLOTS_NEXT -d7 -D42.
 */
using System;

namespace Network.Packets {

    /// <summary>
    /// Packet for SLOTS_NEXT
    /// </summary>
    public class SlotsNext : Packet {

        #region Constructors

        public SlotsNext(ulong _TableID, long _DealID, Action _Success = null, Action<string> _Failed = null, Action _Cancelled = null)
            : base(string.Format("SLOTS_NEXT -d{0} -D{1}", _TableID, _DealID), _Success, _Failed, _Cancelled, true) {
        }

        #endregion

    }

}
