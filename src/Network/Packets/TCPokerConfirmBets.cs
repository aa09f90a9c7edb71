
/*
 * Sends every bet of the round in one confirm command, packed into a single -b parameter.
 */
namespace Network.Packets
{
	public class TCPokerConfirmBets : Packet
	{
		public TCPokerConfirmBets(ulong _TableID, long _ID, BetInfoBase<TCPokerBetType>[] _Bets)
		: base(string.Format(
			"SP_CONFIRMBETS -d{0} -s{1} -b{2}",
			_TableID,
			_ID,
			GetBetsStringParam(_Bets)),
			 true)
		{

		}

		/// <summary>
		/// Joins type=amount pairs with commas, with amounts shown to at most two decimals; bets of
		/// type 1 for 5.5 and type 3 for 10 give "1=5.5,3=10". An empty array gives an empty
		/// string.
		/// </summary>
		private static string GetBetsStringParam(BetInfoBase<TCPokerBetType>[] _Bets)
		{
			string[] betPair = new string[_Bets.Length];
			for(int i = 0; i < _Bets.Length; i++)
			{
				betPair[i] = string.Format(
					"{0}={1:0.##}",
					(int)_Bets[i].Type,
					_Bets[i].Amount);
			}
			return string.Join(",", betPair);
		}
	}
}
