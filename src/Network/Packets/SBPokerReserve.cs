/*
 * Sends SBP_RESERVE for a desk and appends ' -p<place>' only when a place number is given.
 */
using System;

namespace Network.Packets {
	/// <summary>
	/// Резервирует свободное место
	/// </summary>
	public class SBPokerReserve : Packet {

		#region .ctor
		public SBPokerReserve(ulong _DeskID,
							int? _Place,
							Action _Success,
							Action<string> _Failed,
							Action _Cancel) : base(string.Format("SBP_RESERVE -d{0}{1}", _DeskID, _Place.HasValue ? string.Format(" -p{0}", _Place) : string.Empty), null, _Failed, _Cancel, true) {

			// Success is assigned after base construction, which received null, and skips a null
			// callback.
			Success = () => {
				if (_Success != null)
					_Success.Invoke();
			};
		}
		#endregion
	}
}
