using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class PlayNowPoker : Packet
	{
		private TableInfo m_TableInfo;

		/// <summary>
		/// Asks for a hold'em or omaha desk to play at once: "PLAYNOW -T&lt;game&gt; -n1" for a novice.
		/// Success gets the desk parsed from the reply.
		/// </summary>
		public PlayNowPoker(GameID _GameID, bool _IsNovice, Action<TableInfo> _Success, Action<Packet.ErrorType> _Failed, Action _Cancel)
			: base("PLAYNOW -T{0} -n{1}".Fmt((uint)_GameID, _IsNovice ? 1 : 0), null, _Failed, _Cancel)
		{
			Success = () => { if (_Success != null) _Success(m_TableInfo); };
		}

		/// <summary>
		/// Stores the parsed desk for Success.
		/// </summary>
		protected override void ParseData(XContainer _Packet)
		{
			m_TableInfo = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/DESK"), false);
		}
	}
}
