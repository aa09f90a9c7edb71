using System;

namespace Network.Packets
{
	/// <summary>
	/// Asks the server for a SB poker desk to play at once; Success gets the desk.
	/// </summary>
	public class PlayNowSBPoker : PVEPokerTablePacket
	{
		public PlayNowSBPoker(Action<TableInfo> _Success, Action<Packet.ErrorType> _Failed, Action _Cancel)
			: base("SBP_PLAYNOW", _Success, _Failed, _Cancel)
		{
		}
	}
}
