/*
 * Requests the Facebook registration bonus with SEEFACEBOOKREGBONUS and passes its VALUE to the
 * success callback as a long.
 */
using System;
using System.Xml.Linq;
 
 
namespace Network.Packets
{
	public class SeeFacebookRegBonus : Packet
	{
		/// <summary>
		/// Set only by an OK reply; otherwise it keeps its default of 0.
		/// </summary>
		public long Bonus;

		public SeeFacebookRegBonus (Action<long> _Success, Action _Failed) :
			base ("SEEFACEBOOKREGBONUS",
			      null, _Failed, null, true) {
			Success = () => {
				if (_Success != null) {
					_Success (Bonus);
				}
			};
		}
 
		public override void ResponseParser (XContainer _Packet) {
			try {
				XElement responseElement = _Packet.SelectSingleElement ("/R/R");
				if (responseElement != null) {
					XAttribute code = responseElement.Attribute ("CODE");
					if (code != null) {
						if (code.Value == "ERROR") {
							ErrorMSG = responseElement.GetStrAttr ("MSG");
						}
						else if (code.Value == "OK") {
							// IsOK is set before the bonus element is read, so an exception while
							// reading it leaves IsOK true alongside the error message the catch
							// stores.
							IsOK = true;
							XElement takeAccesssElement = _Packet.SelectSingleElement ("/R/P/FB_REG_BONUS");
							Bonus = takeAccesssElement.GetLongAttr ("VALUE");
						}
					}
					else {
						throw new Exception ("Error in SEEFACEBOOKREGBONUS response format: Cant find 'CODE' attribute in R node");
					}
				}
			}
			catch (Exception ex) {
				Print.LogException (ex);
				ErrorMSG = Language.Get ("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}
	}
}
