/*
 * Sends the SBP_DECISION command carrying the table id, the deal id and the player's decision as
 * its integer enum value.
 */
namespace Network.Packets {
	/// <summary>
	/// Решение игрока
	/// </summary>
	public class SBPokerDecision : Packet {

		#region .ctor
		public SBPokerDecision(ulong _TableID,
								long _ID,
								SBPokerPlayerInfo.DecisionType _DecisionType) : base(string.Format("SBP_DECISION -d{0} -s{1} -e{2}", _TableID, _ID, (int)_DecisionType), true) { }
		#endregion
	}
}
