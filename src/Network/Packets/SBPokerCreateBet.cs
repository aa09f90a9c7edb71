/*
 * Sends the SBP_BETS command with table id, deal id and a bet list formatted exactly like the
 * confirm command's list.
 */
namespace Network.Packets {
	/// <summary>
	/// Создание ставки
	/// </summary>
	public class SBPokerCreateBet : Packet {

		#region .ctor
		public SBPokerCreateBet(ulong _TableID,
								long _ID,
								BetInfoBase<SBPokerBetType>[] _Bets) : base(string.Format("SBP_BETS -d{0} -s{1} -b{2}", _TableID, _ID, GetBetsStringParam(_Bets)), true) { }
		#endregion


		#region private: helpers
		private static string GetBetsStringParam(BetInfoBase<SBPokerBetType>[] _Bets) {
			string[] _BetsArray = new string[_Bets.Length];
			for (int i = 0; i < _Bets.Length; i++) {
				_BetsArray[i] = string.Format("{0}={1:0.##}", (int)_Bets[i].Type, _Bets[i].Amount);
			}
			// An empty bet array joins to an empty string, so the command then ends with a bare
			// -b.
			return string.Join(",", _BetsArray);
		}
		#endregion
	}
}
