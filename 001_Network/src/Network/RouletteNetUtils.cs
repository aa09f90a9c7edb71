namespace Network
{
    using Network.Packets;
    using System.Linq;
    using System.Xml.Linq;
    using UnityEngine;

    public class RouletteNetUtils
    {
        /// <summary>
        /// TIMEOUT arrives in milliseconds and is floored at 0, e.g. 2500 gives 2.5 s and -100
        /// gives 0. The sit-and-go state is null when no state event is given.
        /// </summary>
        public static GameActionSpinEventArgs ParseSpinEvent(ulong _DeskID, XElement _Event, XElement _SitngoStateEvent) => 
            new GameActionSpinEventArgs(_DeskID, _Event.GetULongAttr("ID", 0UL), ((float) Mathf.Max(0, _Event.GetIntAttr("TIMEOUT", 0))) / 1000f, Cell.IntToType(_Event.GetIntAttr("NUMBER", 0)), _Event.GetIntAttr("MAGIC", 0), (BallType) _Event.GetIntAttr("BALL", 0), _Event.GetIntAttr("DIRECTION", 0), _Event.GetFloatAttr("TIMEOUT_MIN", 0f), _Event.GetFloatAttr("TIMEOUT_MAX", 0f), PlayerInfo.ParseAll(_Event.SelectElements("PLAYERS/PLAYER"), GameID.ROULETTE, true), PlayerBetInfo.ParseAll(_Event.SelectElements("BETS/BET"), GameID.ROULETTE), (_SitngoStateEvent == null) ? null : new GameActionSpinEventArgs.RouletteSitngoState { Round = _SitngoStateEvent.GetIntAttr("ROUND", 0), IsOver = _SitngoStateEvent.GetBoolAttr("ISOVER", false), Positions = PlayerSitngoPosition.ParsePlayerSitngoPositions(_SitngoStateEvent.SelectElements("PARTICIPANTS/PLAYER")) });
    }
}
