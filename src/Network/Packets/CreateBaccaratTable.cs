/*
 * Sends BACCARAT_CREATETABLE with a category and a 1/0 private flag, then turns the DESK element
 * of an OK reply into a BaccaratTableInfo for the success callback. The success action is not
 * passed to the base. The constructor wraps it in a closure that reads m_Table, so the callback
 * gets whatever ResponseParser stored.
 */
namespace Network.Packets
{
	using System.Xml.Linq;
	using System;

	public class CreateBaccaratTable : Packet
	{
		private BaccaratTableInfo m_Table;

		public CreateBaccaratTable(string _CategoryID, bool _Private, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel, bool _Resend)
			: base(string.Format("BACCARAT_CREATETABLE -c{0} -P{1}", _CategoryID, _Private ? 1 : 0), null, _Failed, _Cancel, _Resend)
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
					throw new Exception("Error in BACCARAT_CREATETABLE response format: Cant find 'CODE' attribute in R node");
				}
				XAttribute attribute = element.Attribute("CODE");
				if (attribute == null)
				{
					return;
				}
				if (attribute.Value == "ERROR")
				{
					this.ErrorMSG = element.GetStrAttr("MSG");
				}
				else if (attribute.Value == "OK")
				{
					// The explicit cast throws InvalidCastException if Parse returns another
					// TableInfo type, and the catch below turns that into the invalid-format
					// message.
					this.m_Table = (BaccaratTableInfo)TableInfo.Parse(_Packet.SelectSingleElement("/R/P/DESK"), false);
					if (this.m_Table == null)
					{
						throw new Exception("Error in BACCARAT_CREATETABLE: can't parse table, null value is returned");
					}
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
