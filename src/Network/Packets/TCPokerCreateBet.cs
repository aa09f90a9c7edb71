
/*
 * Builds the create-bet command; the amount is written with at most two decimal places, so 2.5 is
 * sent as 2.5.
 */
namespace Network.Packets
{
	public class TCPokerCreateBet : Packet
	{
		public TCPokerCreateBet(ulong _TableID, long _ID, BetInfoBase<TCPokerBetType> _Bet)
			: base(string.Format(
				"SP_CREATEBET -d{0} -s{1} -b{2} -m{3:0.##}",
				_TableID,
				_ID,
				(int)_Bet.Type,
				_Bet.Amount),
				 true)
		{
		}
	}
}
