/*
 * Sends SBP_STANDUP for a table and passes the success, failure and cancel callbacks straight to
 * the base packet.
 */
using System;

namespace Network.Packets {
	/// <summary>
	/// Встать с места
	/// </summary>
	public class StandupSBPoker : Packet {

		#region .ctor
		public StandupSBPoker(ulong _TableID,
							Action _Success,
							Action<string> _Failed,
							Action _Cancel) : base(string.Format("SBP_STANDUP -d{0}", _TableID), _Success, _Failed, _Cancel, true) { }
		#endregion
	}
}
