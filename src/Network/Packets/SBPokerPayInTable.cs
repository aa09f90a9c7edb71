using System;

namespace Network.Packets
{
    /// <summary>
    /// Moves chips from the player's balance onto the SB poker table. The auto-rebuy choice goes as -r1/-r0 only when the player made one.
    /// </summary>
    public class SBPokerPayInTable : Packet
    {
        public SBPokerPayInTable(ulong _TableID, long _Amount, bool? _AutoRebuyEnabled, Action _Success = null, Action _Failed = null)
            : base(string.Format("SBP_PAYIN -d{0} -m{1}", _TableID, _Amount) + (_AutoRebuyEnabled.HasValue ? string.Format(" -r{0}", _AutoRebuyEnabled.Value ? 1 : 0) : string.Empty),
                   _Success, _Failed)
        {
        }
    }
}
