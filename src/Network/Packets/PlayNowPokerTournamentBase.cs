/*
 * Serves as the common base for the play-now tournament requests. Subclasses pass a ready command
 * string, and ParseData stores the desk from /R/P/DESK so the wrapped success callback can hand it
 * over. The two constructors differ only in the failure callback type, string or Packet.ErrorType,
 * and both forward it to the base packet.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class PlayNowPokerTournamentBase : Packet
    {
        private TableInfo m_TableInfo;

        protected PlayNowPokerTournamentBase(string _Command, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
            : base(_Command, null, _Failed, _Cancel)
        {
            // Null goes to the base because m_TableInfo is read when this closure runs, not when
            // it is created.
            Success = () =>
                      {
                          if (_Success != null)
                          {
                              _Success(m_TableInfo);
                          }
                      };
        }

        protected PlayNowPokerTournamentBase(string _Command, Action<TableInfo> _Success, Action<Packet.ErrorType> _Failed, Action _Cancel)
            : base(_Command, null, _Failed, _Cancel)
        {
            Success = () =>
                      {
                          if (_Success != null)
                          {
                              _Success(m_TableInfo);
                          }
                      };
        }

        protected override void ParseData(XContainer _Packet)
        {
            m_TableInfo = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/DESK"), false);
        }
    }
}
