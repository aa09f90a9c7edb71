/*
 * Requests SLOTS_PLAYNOW, optionally limited to one slots type, and hands the table parsed from
 * the DESK node to the success callback.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets {

    /// <summary>
    /// Packet for SLOTS_PLAYNOW
    /// </summary>
    public class PlayNowSlots : Packet {

        #region Variables

        private TableInfo m_TableInfo;

        #endregion

        #region Constructors

        public PlayNowSlots(Action<TableInfo> _Success, Action<ErrorType> _Failed, Action _Cancel)
            : base("SLOTS_PLAYNOW", null, _Failed, _Cancel, true) {
            // Success reads m_TableInfo only when it runs, so ParseData must have stored the table
            // first; a null callback is skipped.
            this.Success = () => { if (_Success != null) _Success(m_TableInfo); };
        }

        /// <summary>
        /// The -t flag carries the enum's integer value.
        /// </summary>
        public PlayNowSlots(SlotsType _SlotsType, Action<TableInfo> _Success, Action<ErrorType> _Failed, Action _Cancel)
            : base(string.Format("SLOTS_PLAYNOW -t{0}", (int)_SlotsType), null, _Failed, _Cancel, true) {
            this.Success = () => { if (_Success != null) _Success(m_TableInfo); };
        }

        #endregion

        #region Packet Implementations

        protected override void ParseData(XContainer _Packet) {
            m_TableInfo = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/DESK"), false);
        }

        #endregion

    }

}
