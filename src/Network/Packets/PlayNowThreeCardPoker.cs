using System;

namespace Network.Packets
{
	/// <summary>
	/// Asks the server for a three-card poker desk to play at once; Success gets the desk.
	/// </summary>
	public class PlayNowThreeCardPoker : PVEPokerTablePacket
	{
		public PlayNowThreeCardPoker(Action<TableInfo> _Success, Action<Packet.ErrorType> _Failed, Action _Cancel)
			: base("SP_PLAYNOW", _Success, _Failed, _Cancel)
		{
		}
	}
}
