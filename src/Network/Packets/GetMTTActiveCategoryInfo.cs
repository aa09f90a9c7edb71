/*
 * Requests MTT_GETCURRENTINFO and parses its MTT_DESCRIPTION node into an MTTRatingInfo for the
 * success callback. The failure callback also carries cancellation, so the caller handles a single
 * error path.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class GetMTTActiveCategoryInfo : Packet
	{
		private MTTRatingInfo m_Rating;

		public GetMTTActiveCategoryInfo(Action<MTTRatingInfo> _Success, Action<string> _Failed)
			: base(
				"MTT_GETCURRENTINFO",
				null, _Failed, () =>
				               {
					               // This lambda fills the slot that other packets use for their
					               // cancel callback, so a cancel reaches the caller as a failure
					               // with the message "timeout".
					               if (_Failed != null)
						               _Failed("timeout");
				               }, true)
		{
			Success = delegate
			          {
				          if (_Success != null)
					          _Success(m_Rating);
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
					throw new Exception("Error in MTT_GETCURRENTINFO response format: Cant find 'CODE' attribute in R node");

				// Error response
				if (_Code.Value == "ERROR")
					ErrorMSG = _RElement.GetStrAttr("MSG");
				// Success response
				else if (_Code.Value == "OK")
				{
					m_Rating = MTTRatingInfo.Parse(_Packet.SelectSingleElement("/R/P/MTT_DESCRIPTION"));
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
