/*
 * Requests the player's settings and parses only the SETTINGS/PUSHES node into a PushSettings
 * object for the success callback.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class GetSettings : Packet
	{
		private PushSettings m_PushSettings;

		public GetSettings(Action<PushSettings> _Success, Action<string> _Failed)
			: base("GETSETTINGS", _Failure: _Failed, _ByPassWaitingQueue: true)
		{
			Success = delegate
			          {
				          if (_Success != null)
					          _Success(m_PushSettings);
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
					throw new Exception("Error in GETSETTINGS response format: Cant find 'CODE' attribute in R node");

				// Error response
				if (_Code.Value == "ERROR")
					ErrorMSG = _RElement.GetStrAttr("MSG");
				// Success response
				else if (_Code.Value == "OK")
				{
					// PushSettings.Parse receives the node as found, which may be null if the
					// reply lacks it. An exception from Parse is caught below and reported as an
					// invalid response format.
					m_PushSettings = PushSettings.Parse(_Packet.SelectSingleElement("/R/P/SETTINGS/PUSHES"));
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
