/*
 * Sends the SBP_CONFIRMBETS command with the table id, the deal id and a comma-joined bet list
 * built by the helper below.
 */
namespace Network.Packets {
	/// <summary>
	/// Подтверждение ставок
	/// </summary>
	public class SBPokerConfirmBets : Packet {

		#region .ctor
		public SBPokerConfirmBets(ulong _TableID,
								long _ID,
								BetInfoBase<SBPokerBetType>[] _Bets) : base(string.Format("SBP_CONFIRMBETS -d{0} -s{1} -b{2}", _TableID, _ID, GetBetsStringParam(_Bets)), true) { }
		#endregion


		#region private: helpers
		private static string GetBetsStringParam(BetInfoBase<SBPokerBetType>[] _Bets) {
			string[] _BetsArray = new string[_Bets.Length];
			for (int i = 0; i < _Bets.Length; i++) {
				// Each entry is the numeric bet type, '=', then the amount with up to two
				// decimals; type 2 with amount 10 gives 2=10.
				_BetsArray[i] = string.Format("{0}={1:0.##}", (int)_Bets[i].Type, _Bets[i].Amount);
			}
			return string.Join(",", _BetsArray);
		}
		#endregion
	}
}
