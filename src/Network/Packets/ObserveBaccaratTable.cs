/*
 * Sends BACCARAT_OBSERVE to watch a table, optionally reserving a place. The DESK parsed from an
 * OK reply goes to the success callback through a closure over m_TableInfo.
 */
namespace Network.Packets
{
	using System.Xml.Linq;
	using System;

	public class ObserveBaccaratTable : Packet
	{
		private TableInfo m_TableInfo;

		public ObserveBaccaratTable(ulong _TableID, bool _Reserve, int? _Place, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
			: base(string.Concat(string.Format("BACCARAT_OBSERVE -d{0}", _TableID), ObserveBaccaratTable.GetReserveCmd(_Reserve, _Place)), null, _Failed, _Cancel, true)
		{
			this.Success = delegate
			{
				if (_Success != null)
				{
					_Success(this.m_TableInfo);
				}
			};
		}

		public override void ResponseParser(XContainer _Packet)
		{
			try
			{
				XElement element = _Packet.SelectSingleElement("/R/R");
				if (element == null)
				{
					return;
				}
				XAttribute attribute = element.Attribute("CODE");
				if (attribute == null)
				{
					throw new Exception("Error in OBSERVE response format: Cant find 'CODE' attribute in R node");
				}
				if (attribute.Value == "ERROR")
				{
					this.ErrorMSG = element.GetStrAttr("MSG");
				}
				else if (attribute.Value == "OK")
				{
					this.m_TableInfo = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/DESK"), false);
					// The parse result is not checked here, so a null table still marks the packet
					// OK.
					this.IsOK = true;
				}
			}
			catch (Exception ex)
			{
				Print.LogException(ex);
				this.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}

		/// <summary>
		/// Builds the reserve suffix: reserving with place 2 gives " -r1 -p2" and reserving with no
		/// place gives " -r1". Without a reservation the suffix is an empty string, even when a
		/// place is passed.
		/// </summary>
		private static string GetReserveCmd(bool _Reserve, int? _Place)
		{
			if (_Reserve)
			{
				return " -r1" + ((!_Place.HasValue) ? string.Empty : string.Format(" -p{0}", _Place));
			}
			return string.Empty;
		}
	}

}
