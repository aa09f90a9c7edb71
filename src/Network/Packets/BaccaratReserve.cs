/*
 * Builds BACCARAT_RESERVE for a desk, appending " -p" and the place only when _Place has a value.
 */
using Network;
using System;

namespace Network.Packets
{
    public class BaccaratReserve : Packet
    {
        public BaccaratReserve(ulong _DeskID, int? _Place, Action _Success, Action<string> _Failed, Action _Cancel)
            : base(string.Format("BACCARAT_RESERVE -d{0}", _DeskID) + (_Place.HasValue ? string.Format(" -p{0}", _Place) : string.Empty),
                    null, _Failed, _Cancel, true)
        {            
			// The base receives null for success, so Success is set here to a wrapper that skips a
			// null _Success.
			this.Success = () =>
            {
                if (_Success != null)
                    _Success();
            };
        }
    }
}
