/*
 * Sends one push-notification setting to the server and parses the reply into push settings. The
 * type goes into the command as its integer value and the flag as 1 or 0. The wrapped success
 * callback reads m_PushSettings when it is invoked, so it receives whatever ResponseParser stored.
 */
using System;
using System.Xml.Linq;


namespace Network.Packets
{
	/// <remarks>
	/// Параметры push-уведомлений
	/// </remarks>
	public class UpdateSettings : Packet
	{
		public UpdateSettings (PushType _Type, bool _Value, Action<PushSettings> _Success, Action<string> _Failed = null)
			: base (string.Format ("UPDATESETTINGS -t{0} -v{1}", (int)_Type, _Value ? 1 : 0), null, _Failed) {
			Success = delegate {
				if (_Success != null)
					_Success (m_PushSettings);
			};
		}

		public override void ResponseParser (XContainer _Packet) {
			try {
				XElement responseElement = _Packet.SelectSingleElement ("/R/R");
				if (responseElement != null) {
					XAttribute code = responseElement.Attribute ("CODE");
					if (code != null) {
						// ERROR only records the server's message and leaves IsOK unset; a CODE
						// other than ERROR or OK sets neither field.
						if (code.Value == "ERROR") {
							ErrorMSG = responseElement.GetStrAttr ("MSG");
						}
						else if (code.Value == "OK") {
							// The settings are kept in a private field that is not shown being
							// exposed.
							m_PushSettings = PushSettings.Parse (_Packet.SelectSingleElement ("/R/P/SETTINGS/PUSHES"));
							IsOK = true;
						}
					}
					else {
						throw new Exception ("Error in UPDATESETTINGS response format: Cant find 'CODE' attribute in R node");
					}
				}
			}
			catch (Exception ex) {
				Print.LogException (ex);
				ErrorMSG = Language.Get ("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}

		private PushSettings m_PushSettings;
	}
}
