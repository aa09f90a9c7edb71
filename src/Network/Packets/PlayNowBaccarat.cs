/*
 * Asks for a baccarat seat with BACCARAT_PLAYNOW and passes the DESK parsed in ParseData to the
 * success callback. Failures arrive as Packet.ErrorType values rather than strings.
 */
namespace Network.Packets
{
	using System.Xml.Linq;
	using System;

	public class PlayNowBaccarat : Packet
	{
		private TableInfo m_TableInfo;

		public PlayNowBaccarat(Action<TableInfo> _Success, Action<Packet.ErrorType> _Failed, Action _Cancel)
			: base("BACCARAT_PLAYNOW", null, _Failed, _Cancel, true)
		{
			this.Success = delegate
			{
				if (_Success != null)
				{
					_Success(this.m_TableInfo);
				}
			};
		}

		protected override void ParseData(XContainer _Packet)
		{
			this.m_TableInfo = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/DESK"), false);
		}
	}

}
