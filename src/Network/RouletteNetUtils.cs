/*
 * Turns one roulette desk EVENT node into a deferred action that queues typed event arguments on
 * EventBuffer. The caller decides when to run it. Players, bets, winners and spin details are read
 * from child nodes.
 */
namespace Network
{
    using Network.Packets;
    using System.Linq;
    using System.Xml.Linq;
    using UnityEngine;

    public class RouletteNetUtils
    {
        /// <summary>
        /// One roulette desk EVENT into the action that queues its event for the table; unknown
        /// types, and the sit'n'go state read with its spin, give null.
        /// <code>
        /// &lt;DESK ID="12" GID="..."&gt;&lt;EVENT TYPE="spin" ID="7" TIMEOUT="20000" NUMBER="17" .../&gt;&lt;EVENT TYPE="sitngo" ROUND="2" ISOVER="0"/&gt;&lt;/DESK&gt;
        /// </code>
        /// </summary>
        public static System.Action Parse(ulong _TableID, XElement _Event)
        {
            GameEventArgs args;
            switch (_Event.GetStrAttr("TYPE", string.Empty).ToLowerInvariant())
            {
                case "join":
                    args = new PlayerJoinEventArgs(_TableID, PlayerInfo.Parse(_Event.SelectSingleElement("PLAYER"), GameID.ROULETTE));
                    break;
                case "leave":
                case "standup":
                    args = new PlayerLeaveEventArgs(_TableID, _Event.SelectSingleElement("PLAYER").GetULongAttr("ID"));
                    break;
                case "bets":
                    args = new PlayerBetsEventArgs(_TableID, PlayerBetInfo.ParseAll(_Event.SelectElements("BETS/BET"), GameID.ROULETTE));
                    break;
                case "confirm":
                    args = new PlayerConfirmedEventArgs(_TableID, _Event.SelectSingleElement("PLAYER").GetULongAttr("ID"));
                    break;
                case "spin":
                    // A spin looks among the EVENT siblings under the same parent for a sitngo
                    // node. A detached event has no parent and so gets no sit'n'go state.
                    XElement sitngo = _Event.Parent == null ? null : _Event.Parent.Elements("EVENT").FirstOrDefault(_Node => _Node.GetStrAttr("TYPE", string.Empty).ToLowerInvariant() == "sitngo");
                    args = ParseSpinEvent(_TableID, _Event, sitngo);
                    break;
                case "sitngo_result":
                    args = new RouletteSitngoResultEventArgs(_TableID, PlayerSitngoWinner.ParsePlayerSitngoWinners(_Event.SelectElements("WINNERS/PLAYER")));
                    break;
                default:
                    return null;
            }
            // The arguments are parsed now, but they reach EventBuffer only when the returned
            // action runs.
            return () => EventBuffer.Enqueue(args);
        }

        /// <summary>
        /// TIMEOUT is milliseconds turned into seconds, with negatives clamped to 0: 20000 gives
        /// 20, and -5 gives 0. TIMEOUT_MIN and TIMEOUT_MAX are read as given, without conversion.
        /// NUMBER goes through Cell.IntToType. Missing attributes default to 0 or false.
        /// </summary>
        public static GameActionSpinEventArgs ParseSpinEvent(ulong _DeskID, XElement _Event, XElement _SitngoStateEvent) => 
            new GameActionSpinEventArgs(_DeskID, _Event.GetULongAttr("ID", 0UL), ((float) Mathf.Max(0, _Event.GetIntAttr("TIMEOUT", 0))) / 1000f, Cell.IntToType(_Event.GetIntAttr("NUMBER", 0)), _Event.GetIntAttr("MAGIC", 0), (BallType) _Event.GetIntAttr("BALL", 0), _Event.GetIntAttr("DIRECTION", 0), _Event.GetFloatAttr("TIMEOUT_MIN", 0f), _Event.GetFloatAttr("TIMEOUT_MAX", 0f), PlayerInfo.ParseAll(_Event.SelectElements("PLAYERS/PLAYER"), GameID.ROULETTE, true), PlayerBetInfo.ParseAll(_Event.SelectElements("BETS/BET"), GameID.ROULETTE), (_SitngoStateEvent == null) ? null : new GameActionSpinEventArgs.RouletteSitngoState { Round = _SitngoStateEvent.GetIntAttr("ROUND", 0), IsOver = _SitngoStateEvent.GetBoolAttr("ISOVER", false), Positions = PlayerSitngoPosition.ParsePlayerSitngoPositions(_SitngoStateEvent.SelectElements("PARTICIPANTS/PLAYER")) });
    }
}
