/*
 * Sends a FOLD command for the desk given as -d.
 */
namespace Network.Packets
{
	public class PokerFold : Packet
	{
		public PokerFold(ulong _DeskId)
			: base("FOLD -d{0}".Fmt(_DeskId))
		{}
	}
}
