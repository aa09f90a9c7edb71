using System;

namespace Network.Packets
{
	/// <summary>
	/// Creates a three-card poker desk of a category, private or not; Success gets the new desk.
	/// </summary>
	public class CreateThreeCardPokerTable : PVEPokerTablePacket
	{
		public CreateThreeCardPokerTable(string _CategoryID, bool _Private, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
			: base("SP_CREATETABLE -c{0} -p{1}".Fmt(_CategoryID, _Private ? 1 : 0), _Success, _Failed, _Cancel)
		{
		}
	}
}
