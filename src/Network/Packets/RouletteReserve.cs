/*
 * Reserves a seat at a table, leaving the seat choice to the server when _Place is null.
 */
#region using

using System;

#endregion

namespace Network.Packets
{
    public class RouletteReserve : Packet
    {
        /// <summary>
        /// For example, desk 42 and seat 2 give "ROULETTE_RESERVE -d42 -p2".
        /// </summary>
        public RouletteReserve(ulong _DeskID, int? _Place, Action _Success, Action<string> _Failed, Action _Cancel) 
            :base(string.Format("ROULETTE_RESERVE -d{0}", _DeskID) + ( _Place != null? string.Format(" -p{0}", _Place): string.Empty), null, _Failed, _Cancel, true)
        {
            Success = () =>
            {
                if(_Success != null)
                {
                    _Success();
                }
            };
        }
    }
}
