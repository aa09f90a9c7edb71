/*
 * Sends GETGIFTS for one user ID and reads the GIFTS node. Its TOP attribute and its GIFT children
 * become the two values passed to the success callback.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class GetProperty : Packet
	{
		private string m_TopProperty;

		private Property[] m_Properties;

		public GetProperty(ulong _ID, Action<string, Property[]> _Success, Action<string> _Failed)
			: base(
				string.Format(
					"GETGIFTS -u{0}",
					_ID),
				_Failure: _Failed, _ByPassWaitingQueue: true)
		{
			Success = delegate
			          {
				          if (_Success != null)
					          _Success(m_TopProperty, m_Properties);
			          };
		}

		public override void ResponseParser(XContainer _Packet)
		{
			try
			{
				XElement _RElement = _Packet.SelectSingleElement("/R/R");
				if (_RElement == null)
					return;

				XAttribute _Code = _RElement.Attribute("CODE");
				if (_Code == null)
					throw new Exception("Error in GETGIFTS response format: Cant find 'CODE' attribute in R node");

				// Error response
				if (_Code.Value == "ERROR")
					ErrorMSG = _RElement.GetStrAttr("MSG");
				// Success response
				else if (_Code.Value == "OK")
				{
					// GIFTS is required on an OK reply. If it is absent, the throw below ends in
					// the catch, which sets the localized invalid-format message and leaves IsOK
					// false.
					XElement _GiftsNode = _Packet.SelectSingleElement("/R/P/GIFTS");
					if (_GiftsNode == null)
						throw new Exception("Error in GETGIFTS response format: Cant find 'GIFTS' node in P node");

					// A missing TOP attribute becomes an empty string rather than null.
					m_TopProperty = _GiftsNode.GetStrAttr("TOP", string.Empty);

					// GIFT nodes are selected relative to the GIFTS node, not from the document
					// root.
					m_Properties = Property.ParseAll(_GiftsNode.SelectElements("GIFT"));

					IsOK = true;
				}
			}
			catch (Exception e)
			{
				Print.LogException(e);
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}
	}
}
