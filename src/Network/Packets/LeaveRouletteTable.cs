/*
 * Asks the server to leave a table. The success callback receives no table data.
 */
namespace Network.Packets
{
    using System;

    public class LeaveRouletteTable : Packet
    {
        public LeaveRouletteTable(ulong _tableID, Action _Success) : base(string.Format("ROULETTE_LEAVE -d{0}", _tableID), true, true)
        {
            Success = _Success;
        }
    }
}
