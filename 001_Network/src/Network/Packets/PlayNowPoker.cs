using System.Xml.Linq;

namespace Network.Packets
{
	public class PlayNowPoker : Packet
	{
		private TableInfo m_TableInfo;

		/// <summary>
		/// Stores the parsed desk, but this class never passes it on.
		/// </summary>
		protected override void ParseData(XContainer _Packet)
		{
			m_TableInfo = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/DESK"), false);
		}
	}
}
