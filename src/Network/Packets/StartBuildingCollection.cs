/*
 * Starts a collection with STARTBUILDINGCOLLECTION and passes the Collection built from the reply
 * to the success callback.
 */
using System;
using System.Xml.Linq;


namespace Network.Packets
{
	public class StartBuildingCollection : Packet {
		public StartBuildingCollection (Action<Collection> _Success, Action<string> _Failed) :
			base (String.Format ("STARTBUILDINGCOLLECTION"),
			      null, _Failed, null, true) {
			Success = () => {
				if (_Success != null) {
					_Success (m_Collection);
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
							// The Collection is built before IsOK is set, so a constructor
							// exception leaves IsOK false and ErrorMSG holding the localized
							// format error. An ERROR reply leaves m_Collection unset.
							m_Collection = new Collection (_Packet.SelectSingleElement ("/R/P/COLLECTION"));
							IsOK = true;
						}
					}
					else {
						throw new System.Exception ("Error in STARTBUILDINGCOLLECTION response format: Cant find 'CODE' attribute in R node");
					}
				}
			}
			catch (Exception ex) {
				Print.LogException (ex);
				ErrorMSG = Language.Get ("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}

		private Collection m_Collection;
	}
}
