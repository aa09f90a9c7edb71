/*
 * Tells the game which player must decide on which card places of a deal and how long they have.
 * It also carries the players and the shoe. Invoke passes the instance to EventSink for dispatch.
 */
using System;
using Network;

/// <summary>
/// The player PlayerID decides on the cards of CardPlaces (flip) until the countdown runs out.
/// </summary>
public class BaccaratDecisionEventArgs : GameEventArgs
{
    public BaccaratDecisionEventArgs(UInt64 _TableID, Int64 _DealID, PlayerInfo[] _Players, UInt64 _PlayerID, BaccaratCardPlaceInfo[] _CardPlaces, Single _Timeout, Single _Countdown, ShoeInfo _Shoe, UInt64 _EventID)
        : base(_TableID, _EventID)
    {
        DealID = _DealID;
        Players = _Players;
        PlayerID = _PlayerID;
        CardPlaces = _CardPlaces;
        Timeout = _Timeout;
        // The relative countdown becomes a fixed local time. For example, a countdown of 5
        // received at 12:00:00 gives 12:00:05.
        FireTime = DateTime.Now.AddSeconds(_Countdown);
        Shoe = _Shoe;
    }

    public Int64 DealID { get; private set; }
    public PlayerInfo[] Players { get; private set; }
    public UInt64 PlayerID { get; private set; }
    public BaccaratCardPlaceInfo[] CardPlaces { get; private set; }
    public Single Timeout { get; private set; }
    /// <summary>
    /// Worked from FireTime on each read: at 12:00:03 this gives 2. Past 12:00:05 it gives 0 rather
    /// than a negative number. Timeout is kept apart and never counts down.
    /// </summary>
    public Single Countdown { get { return UnityEngine.Mathf.Max(0f, (float)(FireTime - DateTime.Now).TotalSeconds); } }
    private DateTime FireTime { get; set; }
    public ShoeInfo Shoe { get; private set; }

    public override void Invoke()
    {
        EventSink.InvokeBaccaratDecision(this);
    }
}
