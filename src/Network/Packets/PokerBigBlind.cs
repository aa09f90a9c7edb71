/*
 * Sends a BBLIND command for the desk given as -d.
 */
namespace Network.Packets
{
	public class PokerBigBlind : Packet
	{
		public PokerBigBlind(ulong _DeskId)
			: base("BBLIND -d{0}".Fmt(_DeskId))
		{}
	}
}
