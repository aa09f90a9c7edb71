/*
 * Reserves a desk and adds the place option only when a place is given. Desk 7 with place 2 gives
 * "SP_RESERVE -d7 -p2", and a null place gives "SP_RESERVE -d7". Success is wrapped so a null
 * callback is ignored.
 */
using System;

namespace Network.Packets
{
	public class ThreeCardPokerReserve : Packet
	{
		public ThreeCardPokerReserve(UInt64 _DeskID,
									int? _Place,
									  Action _Success,
									  Action<string> _Failed,
									  Action _Cancel)
			: base(string.Format(
				"SP_RESERVE -d{0}{1}",
				_DeskID,
				_Place.HasValue ? string.Format(" -p{0}", _Place) : string.Empty),
				null,
				_Failed,
				_Cancel,
				true)
		{
			Success = () =>
			{
				if(_Success != null)
					_Success();
			};
		}
	}
}
