/*
 * Sends SLOTS_BET; for example, table 7, amount 100, auto-spin on and deal 42 produce SLOTS_BET
 * -d7 -b100 -a1 -D42.
 */
using System;

namespace Network.Packets {

    /// <summary>
    /// Packet for SLOTS_BET
    /// </summary>
    public class SlotsBet : Packet {

        #region Constructors

        public SlotsBet(ulong _TableID, long _Amount, bool _AutoSpin, long _DealID, Action _Success = null, Action<string> _Failed = null, Action _Cancelled = null)
            : base(string.Format("SLOTS_BET -d{0} -b{1} -a{2} -D{3}", _TableID, _Amount, _AutoSpin ? 1 : 0, _DealID), _Success, _Failed, _Cancelled, true) {
        }

        #endregion

    }

}
