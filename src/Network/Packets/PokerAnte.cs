/*
 * Sends an ANTE command naming the desk with -d.
 */
namespace Network.Packets
{
	public class PokerAnte : Packet
	{
		public PokerAnte(ulong _DeskId)
			: base("ANTE -d{0}".Fmt(_DeskId))
		{}
	}
}
