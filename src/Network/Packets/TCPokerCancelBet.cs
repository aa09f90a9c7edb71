
/*
 * Builds a cancel-bet command from the table, the session ID, the bet type as an integer and the
 * bet amount.
 */
namespace Network.Packets
{
	public class TCPokerCancelBet : Packet
	{
		public TCPokerCancelBet(ulong _TableID, long _ID, BetInfoBase<TCPokerBetType> _Bet)
			: base(string.Format(
				"SP_CANCELBET -d{0} -s{1} -b{2} -m{3}",
				_TableID,
				_ID,
				(int)_Bet.Type,
				_Bet.Amount),
				 true)
		{
		}
	}
}
