/*
 * Sends a CALL command for the desk given as -d.
 */
namespace Network.Packets
{
	public class PokerCall : Packet
	{
		public PokerCall(ulong _DeskId)
			: base("CALL -d{0}".Fmt(_DeskId))
		{}
	}
}
