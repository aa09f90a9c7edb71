/*
 * Sends an MTT_GETACTIVEINFO request for one tournament ID and turns the OK reply's ACTIVE/MTT
 * nodes into category entries. The constructor builds the command text and wraps the caller's
 * callback. ResponseParser fills m_Categories and IsOK, and the wrapped delegate reads that field.
 * An ERROR reply stores the server's MSG, while malformed XML sets a localized format error.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class GetMTTRegistrationCategoriesInfo : Packet
	{
		private MTTRegistrationCategoryInfo[] m_Categories;

		/// <summary>
		/// Asks for the registration categories of one tournament ID.
		/// </summary>
		public GetMTTRegistrationCategoriesInfo(int _TournamentID, Action<MTTRegistrationCategoryInfo[]> _Success,
		                                        Action<string> _Failed = null)
			: base(string.Format("MTT_GETACTIVEINFO -t{0}", _TournamentID), _Failure: _Failed, _ByPassWaitingQueue: true)
		{
			// The field is read when the delegate runs, not when it is built, so the callback gets
			// whatever ResponseParser stored.
			Success = delegate
			          {
				          if (_Success != null)
					          _Success(m_Categories);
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
				// A missing CODE throws into the catch below, which logs it and sets the localized
				// format error.
				if (_Code == null)
					throw new Exception("Error in MTT_GETACTIVEINFO response format: Cant find 'CODE' attribute in R node");

				// Error response
				if (_Code.Value == "ERROR")
					ErrorMSG = _RElement.GetStrAttr("MSG");
				// Success response
				else if (_Code.Value == "OK")
				{
					// Each ACTIVE/MTT node becomes one category entry.
					m_Categories = MTTRegistrationCategoryInfo.ParseAll(_Packet.SelectElements("/R/P/ACTIVE/MTT"));
					// IsOK is set only after ParseAll returns, so a throw while parsing leaves it
					// false.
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
