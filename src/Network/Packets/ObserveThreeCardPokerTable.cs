using System;

namespace Network.Packets
{
	/// <summary>
	/// Watches a three-card poker desk, reserving a place if asked; Success gets the desk.
	/// </summary>
	public class ObserveThreeCardPokerTable : PVEPokerTablePacket
	{
		public ObserveThreeCardPokerTable(ulong _TableID, bool _Reserve, int? _Place, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
			: base("SP_OBSERVE -d{0}".Fmt(_TableID) + ReserveCmd(_Reserve, _Place), _Success, _Failed, _Cancel)
		{
		}
	}
}
