/*
 * Asks the server to observe a desk, optionally reserving a seat. An OK reply's /R/P element
 * becomes a PokerTableState, which is handed to the success callback. The desk id is kept in a
 * field because ResponseParser receives only the reply, yet the state is built with it.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class ObservePokerTable : Packet
	{
		private PokerTableState m_State;
	    private readonly ulong m_DeskId;

		public ObservePokerTable(ulong _DeskId, bool _Reserve, int? _Place, Action<PokerTableState> _Success, Action<string> _Failed, Action _Cancel)
			: base("OBSERVE -d{0}".Fmt(_DeskId) + GetReserveCmd(_Reserve, _Place), null, _Failed, _Cancel)
		{
            Success = () =>
                      {
                          if (_Success != null)
                          {
                              _Success(m_State);
                          }
                      };
		    m_DeskId = _DeskId;
		}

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
					        // IsOK is set after the state is built, so an exception from the
					        // PokerTableState constructor skips it and reaches the catch below.
					        m_State = new PokerTableState(_Packet.SelectSingleElement("/R/P"), m_DeskId);
					        IsOK = true;
					    }
					}
					else
					{
						throw new Exception("Error in OBSERVE response format: Cant find 'CODE' attribute in R node");
					}
				}
			}
			catch (Exception _Exception)
			{
				Print.LogException(_Exception);
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}

		private static string GetReserveCmd(bool _Reserve, int? _Place)
		{
			// Reserve with place 2 gives " -r1 -p2", and reserve without a place gives " -r1".
			// With no reserve nothing is added and any place is ignored.
			return _Reserve ? " -r1" + (_Place.HasValue ? " -p{0}".Fmt(_Place) : string.Empty) : string.Empty;
		}
	}
}
