using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Network
{
    /// <summary>
    /// Dispatches server notifications to their parsers: "event" (a player's event, pushed or read
    /// back by GETUSEREVENTS) by the EVENT node's TYPE, and "desk" (what happens at a table) by the
    /// table's game. Each parser returns the action to run later on the main thread, or null.
    /// <code>
    /// &lt;R&gt;&lt;R NOTIFY="event"/&gt;&lt;P&gt;&lt;EVENT TYPE="level" ID="7" LEVEL="5"/&gt;&lt;/P&gt;&lt;/R&gt;
    /// &lt;R&gt;&lt;R NOTIFY="desk" DESKID="12"/&gt;&lt;P&gt;&lt;DESK ID="12" GID="2147483649"&gt;&lt;EVENT TYPE="join" ID="3"&gt;...&lt;/EVENT&gt;&lt;/DESK&gt;&lt;/P&gt;&lt;/R&gt;
    /// &lt;R&gt;&lt;R NOTIFY="desk" DESKID="12"/&gt;&lt;P&gt;&lt;C&gt;&lt;M CODE="3" .../&gt;&lt;/C&gt;&lt;/P&gt;&lt;/R&gt;   (poker: table-wide C, or private P)
    /// </code>
    /// </summary>
    public static class NetUtils
    {
        /// <summary>
        /// Parsers of a table's events by game: the table ID and one EVENT node in, an action out.
        /// </summary>
        static readonly Dictionary<GameID, Func<ulong, XElement, Action>> m_DeskParsers = new Dictionary<GameID, Func<ulong, XElement, Action>>
        {
            { GameID.ROULETTE, RouletteNetUtils.Parse },
            { GameID.SLOTS, SlotsNetUtils.Parse },
        };

        /// <summary>
        /// Parsers of table messages that carry no DESK node (poker), by the path of the message:
        /// the whole notification in, an action out.
        /// </summary>
        static readonly List<KeyValuePair<string, Func<XContainer, Action>>> m_MessageParsers = new List<KeyValuePair<string, Func<XContainer, Action>>>
        {
        };

        /// <summary>
        /// Parsers of a player's events by their lower-case TYPE: offline (read back rather than
        /// pushed) and the EVENT node in, an action out.
        /// </summary>
        static readonly Dictionary<string, Func<bool, XElement, Action>> m_EventParsers = new Dictionary<string, Func<bool, XElement, Action>>
        {
        };

        /// <summary>
        /// Returns null for a missing node or an unknown TYPE; a malformed node throws to the
        /// caller.
        /// </summary>
        public static Action ParseEvent(bool _Offline, XElement _Event)
        {
            if (_Event == null)
                return null;

            string type = _Event.GetStrAttr("TYPE", string.Empty).ToLowerInvariant();
            Func<bool, XElement, Action> parser;
            if (m_EventParsers.TryGetValue(type, out parser))
                return parser(_Offline, _Event);

            Print.LogWarning("[NetUtils] Unknown event type: " + type);
            return null;
        }

        /// <summary>
        /// Runs an event read back from the server at once; a failing one is logged and skipped so
        /// the others still run.
        /// </summary>
        public static void ProcessEvent(bool _Offline, XElement _Event)
        {
            try
            {
                Action action = ParseEvent(_Offline, _Event);
                if (action != null)
                    action();
            }
            catch (Exception e)
            {
                Print.LogError("[NetUtils] Event processing error: " + e);
            }
        }

        /// <summary>
        /// Poker messages (/R/P/C/M for the table, /R/P/P/M for this player) go to PokerNetUtils;
        /// the other games' /R/P/DESK events go one by one to their game's parser, and the actions
        /// run in the order the events came.
        /// </summary>
        public static Action ProcessDesk(XContainer _Node)
        {
            XElement desk = _Node.SelectSingleElement("/R/P/DESK");
            if (desk == null)
                return ProcessPokerDesk(_Node);

            XElement response = _Node.SelectSingleElement("/R/R");
            ulong tableID = desk.GetULongAttr("ID", response != null ? response.GetULongAttr("DESKID", 0) : 0);
            GameID gameID = (GameID)(uint)desk.GetULongAttr("GID", uint.MaxValue);

            Func<ulong, XElement, Action> parser;
            if (!m_DeskParsers.TryGetValue(gameID, out parser))
            {
                Print.LogWarning("[NetUtils] No desk event parser for game " + gameID);
                return null;
            }

            Action[] actions = desk.Elements("EVENT").Select(_Event => parser(tableID, _Event)).Where(_Action => _Action != null).ToArray();
            if (actions.Length == 0)
                return null;
            return () => { foreach (Action action in actions) action(); };
        }

        /// <summary>
        /// Runs the parser of the first message path the notification holds.
        /// </summary>
        static Action ProcessPokerDesk(XContainer _Node)
        {
            foreach (KeyValuePair<string, Func<XContainer, Action>> parser in m_MessageParsers)
                if (_Node.SelectSingleElement(parser.Key) != null)
                    return parser.Value(_Node);

            Print.LogWarning("[NetUtils] Desk notification without DESK or a known message");
            return null;
        }

        /// <summary>
        /// A blackjack hand's state from its STATE attribute (any case); a missing hand has none,
        /// and a hand without a state is still being played.
        /// </summary>
        public static BlackjackHandState ParseHandState(XElement _Hand)
        {
            if (_Hand == null)
                return BlackjackHandState.NONE;
            return _Hand.GetEnumAttr<BlackjackHandState>("STATE", BlackjackHandState.PLAYING, true);
        }
    }
}
