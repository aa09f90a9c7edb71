/*
 * Requests the player's collection and wraps the /R/P/COLLECTION node in a Collection object that
 * is passed to the success callback. The failure and cancel callbacks go straight to the base
 * packet.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class GetCollection : Packet
	{
		private Collection m_Collection;

		public GetCollection(Action<Collection> _Success, Action<string> _Failed, Action _Cancel)
			: base("GETCOLLECTION", null, _Failed, _Cancel, true)
		{
			Success = delegate
			          {
				          if (_Success != null)
					          _Success(m_Collection);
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
					throw new Exception("Error in GETCOLLECTION response format: Cant find 'CODE' attribute in R node");

				// Error response
				if (_Code.Value == "ERROR")
					ErrorMSG = _RElement.GetStrAttr("MSG");
				// Success response
				else if (_Code.Value == "OK")
				{
					// The Collection constructor receives the node as found, which may be null
					// when the reply lacks it. Any exception it throws is caught below and
					// reported as an invalid response format.
					m_Collection = new Collection(_Packet.SelectSingleElement("/R/P/COLLECTION"));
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
