/*
 * Sends a JOIN command with the desk, the amount, an auto-rebuy flag of 1 or 0 and an optional
 * place. It then marks the packet OK or stores the server's error message from the reply.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class JoinPokerTable : Packet
	{
		/// <summary>
		/// For example, table 42, amount 100, auto-rebuy on and place 3 give "JOIN -d42 -m100 -r1
		/// -p3", and with no place the -p part is omitted.
		/// </summary>
		public JoinPokerTable(ulong _TableID, int? _Place, double _Amount, bool _AutoRebuyEnabled, Action _Success, Action<string> _Failed, Action _Cancel)
			: base("JOIN -d{0} -m{1} -r{2}".Fmt(_TableID, _Amount, _AutoRebuyEnabled ? 1 : 0) + (_Place.HasValue ? " -p{0}".Fmt(_Place) : string.Empty), _Success, _Failed, _Cancel)
		{}

		public override void ResponseParser(XContainer _Packet)
		{
			try
			{
				var r_r = _Packet.SelectSingleElement("/R/R");
				if (r_r != null)
				{
					var responceCode = r_r.Attribute("CODE");
					if (responceCode != null)
					{
					    if (responceCode.Value == "ERROR")
					    {
					        ErrorMSG = r_r.GetStrAttr("MSG");
					    }
					    else if (responceCode.Value == "OK")
					    {
					        IsOK = true;
					    }
					}
					else
					{
						// Caught just below, so a missing CODE ends as a logged exception and the
						// generic invalid-format message.
						throw new Exception("Error in JOIN response format: Cant find 'CODE' attribute in R node");
					}
				}
			}
			catch (Exception _Exception)
			{
				Print.LogException(_Exception);
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}
	}
}
