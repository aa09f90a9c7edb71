/*
 * Sends a CHECK command for the desk given as -d.
 */
namespace Network.Packets
{
	public class PokerCheck : Packet
	{
		public PokerCheck(ulong _DeskId)
			: base("CHECK -d{0}".Fmt(_DeskId))
		{}
	}
}
