using System;

namespace Network.Packets
{
	/// <summary>
	/// Sits at a three-card poker desk with a buy-in; Success gets the desk.
	/// </summary>
	public class JoinThreeCardPokerTable : PVEPokerTablePacket
	{
		public JoinThreeCardPokerTable(ulong _TableID, int? _Place, long _Amount, bool _AutoRebuy, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
			: base("SP_JOIN" + JoinCmd(_TableID, _Place, _Amount, _AutoRebuy), _Success, _Failed, _Cancel)
		{
		}
	}
}
