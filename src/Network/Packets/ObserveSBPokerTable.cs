using System;

namespace Network.Packets
{
	/// <summary>
	/// Watches a SB poker desk, reserving a place if asked; Success gets the desk.
	/// </summary>
	public class ObserveSBPokerTable : PVEPokerTablePacket
	{
		public ObserveSBPokerTable(ulong _TableID, bool _Reserve, int? _Place, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
			: base("SBP_OBSERVE -d{0}".Fmt(_TableID) + ReserveCmd(_Reserve, _Place), _Success, _Failed, _Cancel)
		{
		}
	}
}
