using System;

namespace Network.Packets
{
	/// <summary>
	/// Brings chips to a hold'em desk the player sits at (the rebuy), with the auto rebuy choice (no
	/// choice is sent as off):
	/// "SETMONEY -d5 -m200 -r1".
	/// </summary>
	public class SetPokerMoney : Packet
	{
		public SetPokerMoney(ulong _DeskId, long _Amount, bool? _AutoRebuyEnabled, Action _Success, Action _Failed)
			: base("SETMONEY -d{0} -m{1} -r{2}".Fmt(_DeskId, _Amount, _AutoRebuyEnabled == true ? 1 : 0), _Success, _Failed)
		{
		}
	}
}
