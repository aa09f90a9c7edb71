/*
 * Requests one baccarat table by id with BACCARAT_SHOWTABLE and gives the DESK parsed from an OK
 * reply to the success callback through a closure over m_Table.
 */
namespace Network.Packets
{
	using System.Xml.Linq;
	using System;

	public class ShowBaccaratTable : Packet
	{
		private TableInfo m_Table;

		public ShowBaccaratTable(ulong _TableID, Action<TableInfo> _Success, Action<string> _Failed)
			: base(string.Format("BACCARAT_SHOWTABLE -d{0}", _TableID), null, _Failed, null, true)
		{
			this.Success = delegate
			{
				if (_Success != null)
				{
					_Success(this.m_Table);
				}
			};
		}

		public override void ResponseParser(XContainer _Packet)
		{
			try
			{
				// A reply with no /R/R node returns without setting IsOK or ErrorMSG. A node with
				// no CODE attribute is logged and reported as an invalid format.
				XElement element = _Packet.SelectSingleElement("/R/R");
				if (element == null)
				{
					return;
				}
				XAttribute attribute = element.Attribute("CODE");
				if (attribute == null)
				{
					throw new Exception("Error in BACCARAT_SHOWTABLE response format: Cant find 'CODE' attribute in R node");
				}
				if (attribute.Value == "ERROR")
				{
					this.ErrorMSG = element.GetStrAttr("MSG");
				}
				else if (attribute.Value == "OK")
				{
					this.m_Table = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/DESK"), false);
					this.IsOK = true;
				}
			}
			catch (Exception ex)
			{
				Print.LogException(ex);
				this.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}

	}
}
