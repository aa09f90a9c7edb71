/*
 * Requests the baccarat tables of one category with BACCARAT_SHOWTABLES and gives the parsed array
 * to the success callback through a closure over m_Tables. No cancel action is passed to the base
 * packet.
 */
namespace Network.Packets
{
	using System.Xml.Linq;
	using System;

	public class ShowBaccaraTables : Packet
	{
		private TableInfo[] m_Tables;

		public ShowBaccaraTables(string _CategoryID, Action<TableInfo[]> _Success, Action<string> _Failed)
			: base(string.Format("BACCARAT_SHOWTABLES -c{0}", _CategoryID), null, _Failed, null, true)
		{
			this.Success = delegate
			{
				if (_Success != null)
				{
					_Success(this.m_Tables);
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
					throw new Exception("Error in BACCARAT_SHOWTABLES response format: Cant find 'CODE' attribute in R node");
				}
				if (attribute.Value == "ERROR")
				{
					this.ErrorMSG = element.GetStrAttr("MSG");
				}
				else if (attribute.Value == "OK")
				{
					// Every DESK under /R/P/DESKS is parsed into one array. An ERROR reply leaves
					// m_Tables null and stores the MSG attribute instead.
					this.m_Tables = TableInfo.ParseAll(_Packet.SelectElements("/R/P/DESKS/DESK"));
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
