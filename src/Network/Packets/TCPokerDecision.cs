
/*
 * Sends the player's decision: a true Play is sent as 2 and false as 1.
 */
namespace Network.Packets
{
	public class TCPokerDecision : Packet
	{
		public TCPokerDecision(ulong _TableID, long _ID, bool _Play)
			: base(string.Format(
				"SP_DECISION -d{0} -s{1} -e{2}",
				_TableID,
				_ID,
				_Play ? "2" : "1"),
				 true)
		{
		}
	}
}
