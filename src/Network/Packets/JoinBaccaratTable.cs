/*
 * Sends BACCARAT_JOIN to sit at a table with a buy-in amount and an auto-rebuy flag, optionally at
 * a chosen place. The DESK parsed from an OK reply goes to the success callback through a closure
 * over m_Table.
 */
namespace Network.Packets
{
	using System.Xml.Linq;
	using System;

	public class JoinBaccaratTable : Packet
	{
		private TableInfo m_Table;

		/// <summary>
		/// The -p part is added only when a place is given: table 12, amount 500, no rebuy and
		/// place 3 give "BACCARAT_JOIN -d12 -m500 -r0 -p3".
		/// </summary>
		public JoinBaccaratTable(ulong _TableID, int? _Place, long _Amount, bool _AutoRebuy, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
			: base(string.Format("BACCARAT_JOIN -d{0} -m{1} -r{2}", _TableID, _Amount, _AutoRebuy ? 1 : 0) + (_Place.HasValue ? string.Format(" -p{0}", _Place) : string.Empty), null, _Failed, _Cancel, true)
		{
			this.Success = () => { if (_Success != null) _Success(this.m_Table); };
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
					throw new Exception("Error in BACCARAT_JOIN response format: Cant find 'CODE' attribute in R node");
				}
				if (attribute.Value == "ERROR")
				{
					this.ErrorMSG = element.GetStrAttr("MSG");
				}
				else if (attribute.Value == "OK")
				{
					this.m_Table = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/DESK"), false);
					// If Parse returns null, IsOK stays false.
					this.IsOK = this.m_Table != null;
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
