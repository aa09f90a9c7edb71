using System;
using Network;

/// <summary>
/// Betting is open for the deal until the countdown runs out.
/// </summary>
public class BaccaratStateBetsEventArgs : GameEventArgs
{
    public BaccaratStateBetsEventArgs(UInt64 _TableID, Int64 _DealID, PlayerInfo[] _Players, Single _Timeout, Single _Countdown, ShoeInfo _Shoe, UInt64 _EventID)
        : base(_TableID, _EventID)
    {
        DealID = _DealID;
        Players = _Players;
        Timeout = _Timeout;
        // The countdown becomes a fixed local fire time, so Countdown returns the time that is left.
        FireTime = DateTime.Now.AddSeconds(_Countdown);
        Shoe = _Shoe;
    }

    public Int64 DealID { get; private set; }
    public PlayerInfo[] Players { get; private set; }
    public Single Timeout { get; private set; }
    public Single Countdown { get { return UnityEngine.Mathf.Max(0f, (float)(FireTime - DateTime.Now).TotalSeconds); } }
    private DateTime FireTime { get; set; }
    public ShoeInfo Shoe { get; private set; }

    public override void Invoke()
    {
        EventSink.InvokeBaccaratStateBets(this);
    }
}
