using System;
using System.Collections.Generic;
using Network;

/// <summary>
/// The shoe is shuffled before the deal; Stats holds the players' game statistics when sent.
/// </summary>
public class BaccaratShuffleEventArgs : GameEventArgs
{
    public BaccaratShuffleEventArgs(UInt64 _TableID, Int64 _DealID, ShoeInfo _Shoe, Dictionary<GameID, PlayerStats> _Stats, UInt64 _EventID)
        : base(_TableID, _EventID)
    {
        DealID = _DealID;
        Shoe = _Shoe;
        Stats = _Stats;
    }

    public Int64 DealID { get; private set; }
    public ShoeInfo Shoe { get; private set; }
    public Dictionary<GameID, PlayerStats> Stats { get; private set; }

    public override void Invoke()
    {
        EventSink.InvokeBaccaratShuffle(this);
    }
}
