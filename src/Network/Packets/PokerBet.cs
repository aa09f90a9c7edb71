/*
 * Sends BET with the desk as -d and the amount as -m.
 */
namespace Network.Packets
{
    public class PokerBet : Packet
    {
        public PokerBet(ulong _DeskId, ulong _Amount)
            : base("BET -d{0} -m{1}".Fmt(_DeskId, _Amount))
        {}
    }
}
