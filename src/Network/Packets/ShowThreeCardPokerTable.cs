using System;

namespace Network.Packets
{
	/// <summary>
	/// Asks for one three-card poker desk by id; Success gets the desk.
	/// </summary>
	public class ShowThreeCardPokerTable : PVEPokerTablePacket
	{
		public ShowThreeCardPokerTable(ulong _TableID, Action<TableInfo> _Success, Action<string> _Failed)
			: base("SP_SHOWTABLE -d{0}".Fmt(_TableID), _Success, _Failed, null)
		{
		}
	}
}
