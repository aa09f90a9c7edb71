/*
 * Builds the text commands for poker table actions and table searches, and parses the XML replies
 * for the two requests that return data. Each packet class passes its command string and callbacks
 * to the Packet base constructor. Classes whose success callback needs values from the reply give
 * the base a null success and then assign Success to their own wrapper. ResponseParser fills
 * private fields and sets IsOK or ErrorMSG, and the wrapper hands those fields to the caller's
 * callback, so the values exist only once the parser has run.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Network.Packets
{
    public class PokerRaise : Packet
    {
        /// <summary>
        /// For desk 5 and amount 200 this sends "RAISE -d5 -m200". No callbacks are passed to the
        /// base.
        /// </summary>
        public PokerRaise(ulong _DeskId, ulong _Amount)
            : base(string.Format("RAISE -d{0} -m{1}", _DeskId, _Amount), true)
        {
        }
    }



    public class PokerReserve : Packet
    {
        /// <summary>
        /// The -p part is added only when a place is given. Desk 12 with place 3 gives "RESERVE
        /// -d12 -p3", and a null place gives just "RESERVE -d12".
        /// </summary>
        public PokerReserve(ulong _DeskId, int? _Place, Action _Success, Action<string> _Failed, Action _Cancel)
            : base(string.Format("RESERVE -d{0}", _DeskId) + (_Place == null ? string.Empty : string.Format(" -p{0}", _Place)), null, _Failed, _Cancel, true)
        {
            // The base receives null for success and this delegate replaces it, so callers may
            // pass a null _Success.
            Success = delegate
            {
                if (_Success != null)
                {
                    _Success();
                }
            };
        }
    }



    public class PokerSmallBlind : Packet
    {
        public PokerSmallBlind(ulong _DeskId)
            : base(string.Format("SBLIND -d{0}", _DeskId), true)
        {
        }
    }



    public class ReturnToPoker : Packet
    {
        /// <summary>
        /// The table id goes into the same -d switch the other desk commands use. All three
        /// callbacks go straight to the base.
        /// </summary>
        public ReturnToPoker(ulong _TableID, Action _Success, Action<string> _Failed, Action _Cancel)
            : base(string.Format("RETURN -d{0}", _TableID), _Success, _Failed, _Cancel, true)
        {
        }
    }



    public class ShowPokerTablesBase : Packet
    {
        /// <summary>
        /// Filled by ResponseParser only on an OK reply and read by the success wrapper. They keep
        /// their defaults when the reply is an error or cannot be parsed.
        /// </summary>
        private TableInfo[] m_Tables;
        private ulong m_StartTableID;

        public ShowPokerTablesBase(string _Command, Action<TableInfo[], ulong> _Success, Action<string> _Failed)
            : base(_Command, null, _Failed, null, true)
        {
            // The delegate reads the fields when it is invoked, not when it is built, so it sees
            // whatever ResponseParser stored.
            Success = delegate { if (_Success != null) { _Success(m_Tables, m_StartTableID); } };
        }

        public override void ResponseParser(XContainer _Packet)
        {
            try
            {
                // When no /R/R element is found, nothing is set and neither IsOK nor ErrorMSG
                // changes. A CODE other than ERROR or OK is ignored the same way.
                XElement root = _Packet.SelectSingleElement("/R/R");
                if (root != null)
                {
                    XAttribute aCode = root.Attribute("CODE");
                    if (aCode != null)
                    {
                        if (aCode.Value == "ERROR")
                        {
                            ErrorMSG = root.GetStrAttr("MSG");
                        }
                        else if (aCode.Value == "OK")
                        {
                            m_Tables = TableInfo.ParseAll(_Packet.SelectElements("/R/P/DESKS/DESK"));
                            // START_ID falls back to ulong.MaxValue when the attribute is absent,
                            // and that value is what the success callback receives.
                            m_StartTableID = _Packet.SelectSingleElement("/R/P/DESKS").GetULongAttr("START_ID", ulong.MaxValue);
                            IsOK = true;
                        }
                    }
                    else
                    {
                        // Thrown into the catch below, so a missing CODE is reported like any
                        // other malformed reply.
                        throw new Exception("Error in SHOWTABLES response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (Exception Exc)
            {
                // IsOK is set only as the last step of the OK branch, so a failure anywhere before
                // it leaves IsOK unset. The caller sees a localized generic message instead.
                Print.LogException(Exc);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }
    }



    /// <summary>
    /// Chooses one of four command forms through its constructors. Each form asks for at most 20
    /// tables and logs a DESKS_REQUEST metric tagged with the form used.
    /// </summary>
    public class ShowPokerTables : ShowPokerTablesBase
    {
        /*
         * Communication Framework 4.7.7. Table information requiring
         * 
         * <DESKS [-T<server_id>] [-c<count>] [-p0|5|9] [-e0|1|2] [-b<min_bet> [-a0|1|2]] [-g0|1]
         * 
         * This command requests the information about available poker tables with corresponding parameters.
         * 
         * The parameters of the command:
         * [-T game_id] - game type identifier
         * [-c count] - maximal number of tables to be selected (if this parameter is omitted or equal to zero, then all the tables will be selected)
         * [-p 0|5|9] - seats at the table parameter assigns the maximum number of players at the table: 0 - any number, 5 or 9 players
         * [-e 0|1|2] - 0 - tables with empty places are not selected, 1 - tables without empty places are not selected, 2 - all tables
         * [-b min_bet] - minimum bet (in cents) after which tables are searched (only for Poker games)
         * [-a 0|1|2] - difficulty level of Poker games: beginner, normal, professional
         * [-g 0|1] - speed amplifier of Poker games: normal, increased
         * 
         * For Poker games (if parameters are not entered) tables are searched only for normal level and normal game speed.
         */

        #region Constants

        private const string ANY_SEATS = "0";
        private const string FIVE_SEATS = "5";
        private const string NINE_SEATS = "9";

        private const string DO_NOT_SHOW_VIP = "0";
        private const string SHOW_ONLY_VIP = "1";
        private const string SHOW_ALL_AND_VIP = "2";

        private const string NORMAL_SPEED = "0";
        private const string FAST_SPEED = "1";
        /// <summary>
        /// Joins both speeds into "0|1" so that the -g switch accepts either.
        /// </summary>
        private const string ANY_SPEED = NORMAL_SPEED + "|" + FAST_SPEED;

        #endregion

        #region Private methods

        /// <summary>
        /// Sends only the -P1 flag and the count, e.g. "DESKS -P1 -c20", with no game, seat or
        /// stake filters.
        /// </summary>
        private static string GetProCommand(int _MaxTableCount)
        {
            return "DESKS -P1 -c" + _MaxTableCount;
        }

        /// <summary>
        /// Appends switches in a fixed order, each followed by a space except the final -v.
        /// Example: a game id whose value is 7, Nine seats, both show flags true, Fast speed, VIP
        /// All and Inserts with min bet 50 give "DESKS -T7 -c20 -p9 -e0|1|2 -g1 -w2 -b50 -v"
        /// followed by the numeric access value.
        /// </summary>
        private static string GetCommand(GameID _GameID, PokerDeskSelectionType _DeskSelectionType, PokerTableDifficulty _Difficulty, int _MaxTableCount, PokerTableSeats _Seats, PokerTableSpeed _Speed, bool _ShowFullTables, bool _ShowEmptyTables, PokerTableVIP _Vip, long _MinBet, PokerTableAccess _Access)
        {
            string command = "DESKS ";
            command += string.Format("-T{0} ", (uint)_GameID);
            // A count of zero or less omits -c, which the protocol comment above treats as
            // selecting all tables.
            if (_MaxTableCount > 0)
            {
                command += string.Format("-c{0} ", _MaxTableCount);
            }
            // Seat, speed and VIP values outside the listed cases add no switch.
            switch (_Seats)
            {
                case PokerTableSeats.Any: command += string.Format("-p{0} ", ANY_SEATS); break;
                case PokerTableSeats.Five: command += string.Format("-p{0} ", FIVE_SEATS); break;
                case PokerTableSeats.Nine: command += string.Format("-p{0} ", NINE_SEATS); break;
                default: break;
            }

            // The -e value always ends in 2, and the two flags only prepend 0 and 1. Both flags
            // false give "-e2", and both true give "-e0|1|2".
            command += "-e";
            if (_ShowEmptyTables)
            {
                command += "0|";
            }
            if (_ShowFullTables)
            {
                command += "1|";
            }
            command += "2" + " ";

            switch (_Speed)
            {
                case PokerTableSpeed.Any: command += string.Format("-g{0} ", ANY_SPEED); break;
                case PokerTableSpeed.Normal: command += string.Format("-g{0} ", NORMAL_SPEED); break;
                case PokerTableSpeed.Fast: command += string.Format("-g{0} ", FAST_SPEED); break;
                default: break;
            }
            switch (_Vip)
            {
                case PokerTableVIP.DoNotShowVIP: command += string.Format("-w{0} ", DO_NOT_SHOW_VIP); break;
                case PokerTableVIP.OnlyVIP: command += string.Format("-w{0} ", SHOW_ONLY_VIP); break;
                case PokerTableVIP.All: command += string.Format("-w{0} ", SHOW_ALL_AND_VIP); break;
                default: break;
            }

            // The selection type decides between -b and -a, so at most one of them is written, and
            // Simple adds neither.
            if (_DeskSelectionType == PokerDeskSelectionType.Inserts)
            {
                command += string.Format("-b{0} ", _MinBet);
            }
            if (_DeskSelectionType == PokerDeskSelectionType.Difficulty)
            {
                // The difficulty is shifted up by one before being written as a number, so an enum
                // member whose value is 0 is sent as -a1.
                command += string.Format("-a{0:D} ", (PokerTableDifficulty)((int)_Difficulty + 1));
            }
            // The D format writes the access enum as its number, not its name.
            command += string.Format("-v{0:D}", _Access);
            return command;
        }

        #endregion

        public ShowPokerTables(Action<TableInfo[], ulong> _Success, Action<string> _Failed)
            : base(GetProCommand(20), _Success, _Failed)
        {
            MetricsManager.LogMetric(MetricsEventType.DESKS_REQUEST, new Dictionary<string, object>{{"type", "pro"}});
        }

        /// <summary>
        /// Difficulty selection passes a min bet of 0, but -b is not written for this selection
        /// type.
        /// </summary>
        public ShowPokerTables(GameID _GameID, PokerTableDifficulty _Difficulty, PokerTableSeats _Seats, PokerTableSpeed _Speed, bool _ShowFullTables, bool _ShowEmptyTables, PokerTableVIP _Vip, Action<TableInfo[], ulong> _Success, Action<string> _Failed)
            : base(GetCommand(_GameID, PokerDeskSelectionType.Difficulty, _Difficulty, 20, _Seats, _Speed, _ShowFullTables, _ShowEmptyTables, _Vip, 0, PokerTableAccess.Public), _Success, _Failed)
        {
            MetricsManager.LogMetric(MetricsEventType.DESKS_REQUEST, new Dictionary<string, object>{{"difficult", _Difficulty.ToString()}});
        }

        /// <summary>
        /// Simple selection: the Easy difficulty passed here has no effect because neither -a nor
        /// -b is written.
        /// </summary>
        public ShowPokerTables(GameID _GameID, PokerTableSeats _Seats, PokerTableSpeed _Speed, bool _ShowFullTables, bool _ShowEmptyTables, PokerTableVIP _Vip, Action<TableInfo[], ulong> _Success, Action<string> _Failed)
            : base(GetCommand(_GameID, PokerDeskSelectionType.Simple, PokerTableDifficulty.Easy, 20, _Seats, _Speed, _ShowFullTables, _ShowEmptyTables, _Vip, 0, PokerTableAccess.Public), _Success, _Failed)
        {
            MetricsManager.LogMetric(MetricsEventType.DESKS_REQUEST, new Dictionary<string, object>{{"type", "simple"}});
        }

        /// <summary>
        /// Stake selection: _MinBet becomes the -b value, and the Easy difficulty has no effect.
        /// </summary>
        public ShowPokerTables(GameID _GameID, long _MinBet, PokerTableSeats _Seats, PokerTableSpeed _Speed, bool _ShowFullTables, bool _ShowEmptyTables, PokerTableVIP _Vip, Action<TableInfo[], ulong> _Success, Action<string> _Failed)
            : base(GetCommand(_GameID, PokerDeskSelectionType.Inserts, PokerTableDifficulty.Easy, 20, _Seats, _Speed, _ShowFullTables, _ShowEmptyTables, _Vip, _MinBet, PokerTableAccess.Public), _Success, _Failed)
        {
            MetricsManager.LogMetric(MetricsEventType.DESKS_REQUEST, new Dictionary<string, object>{{"stake", _MinBet.ToString()}});
        }
    }



    public class SitOutPoker : Packet
    {
        //Parameters
        //DESK <DESKID>

        //Text
        //Request to switch into standby mode (sit out) at a poker table

        //Success information
        //<PACKET>
        //  <R CODE="OK"/>
        //  <P>
        //    <SITOUT TIME="150198" TYPE="-1"/>
        //  </P>
        //</PACKET>

        private int m_Timeout;

        /// <summary>
        /// The success callback receives the sit-out time parsed from the reply.
        /// </summary>
        public SitOutPoker(ulong _TableID, Action<int> _Success, Action<string> _Failed, Action _Cancel)
            : base(string.Format("SITOUT -d{0}", _TableID), null, _Failed, _Cancel, true)
        {
            Success = delegate { if (_Success != null) { _Success(m_Timeout); } };
        }

        /// <summary>
        /// CODE handling matches ShowPokerTablesBase: ERROR copies MSG, only OK sets IsOK, and a
        /// missing CODE is treated as a malformed reply.
        /// </summary>
        public override void ResponseParser(XContainer _Packet)
        {
            try
            {
                XElement root = _Packet.SelectSingleElement("/R/R");
                if (root != null)
                {
                    XAttribute aCode = root.Attribute("CODE");
                    if (aCode != null)
                    {
                        if (aCode.Value == "ERROR")
                        {
                            ErrorMSG = root.GetStrAttr("MSG");
                        }
                        else if (aCode.Value == "OK")
                        {
                            // TIME is read from the SITOUT element reached through the R node, and
                            // it defaults to 60 when the attribute is absent.
                            m_Timeout = root.SelectSingleElement("/SITOUT").GetIntAttr("TIME", 60);
                            IsOK = true;
                        }
                    }
                    else
                    {
                        throw new Exception("Error in SITOUT response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (Exception Exc)
            {
                Print.LogException(Exc);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }
    }



    public class StandupPoker : Packet
    {
        /// <summary>
        /// Only a success callback is supported. The (Action) cast selects which base overload the
        /// null failure argument binds to.
        /// </summary>
        public StandupPoker(ulong _TableID, Action _Success)
            : base(string.Format("STANDUP -d{0}", _TableID), _Success, (Action)null, null, true)
        {
        }
    }
}
