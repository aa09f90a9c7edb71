using System;
using System.Xml.Linq;

namespace Network.Packets
{
	/// <summary>
	/// Base of the three-card and SB poker desk requests whose OK reply holds the desk at
	/// /R/P/TABLE; Success hands the parsed desk on.
	/// </summary>
	public abstract class PVEPokerTablePacket : Packet
	{
		private TableInfo m_Table;

		protected PVEPokerTablePacket(string _Command, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
			: base(_Command, null, _Failed, _Cancel)
		{
			Success = () => { if (_Success != null) _Success(m_Table); };
		}

		protected PVEPokerTablePacket(string _Command, Action<TableInfo> _Success, Action<ErrorType> _Failed, Action _Cancel)
			: base(_Command, null, _Failed, _Cancel)
		{
			Success = () => { if (_Success != null) _Success(m_Table); };
		}

		protected override void ParseData(XContainer _Packet)
		{
			m_Table = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/TABLE"), false);
		}

		/// <summary>
		/// " -p3" for place 3, nothing without a place.
		/// </summary>
		protected static string PlaceCmd(int? _Place)
		{
			return _Place.HasValue ? " -p{0}".Fmt(_Place) : string.Empty;
		}

		/// <summary>
		/// " -d5 -m200 -r1 -p3": desk, buy-in, auto rebuy and the place if one is given.
		/// </summary>
		protected static string JoinCmd(ulong _TableID, int? _Place, long _Amount, bool _AutoRebuy)
		{
			return " -d{0} -m{1} -r{2}".Fmt(_TableID, _Amount, _AutoRebuy ? 1 : 0) + PlaceCmd(_Place);
		}

		/// <summary>
		/// " -r1 -p3" when reserving place 3; without a reserve the place is ignored.
		/// </summary>
		protected static string ReserveCmd(bool _Reserve, int? _Place)
		{
			return _Reserve ? " -r1" + PlaceCmd(_Place) : string.Empty;
		}
	}
}
