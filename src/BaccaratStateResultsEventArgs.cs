/*
 * Carries a baccarat deal's result to the game: the winning cell, both pair flags, the players
 * with their payouts and the shoe. Invoke passes the instance to EventSink, which raises the
 * results event.
 */
using System;
using Network;

/// <summary>
/// The deal's result: the winning cell, the pairs and the players with their payouts.
/// </summary>
public class BaccaratStateResultsEventArgs : GameEventArgs
{
    public BaccaratStateResultsEventArgs(UInt64 _TableID, Int64 _DealID, PlayerInfo[] _Players, bool _BankerPair, bool _PlayerPair, BccCellType _Winner, ShoeInfo _Shoe, UInt64 _EventID)
        : base(_TableID, _EventID)
    {
        // Stored as given; nothing here checks that Winner, the pair flags and the players agree.
        DealID = _DealID;
        Players = _Players;
        BankerPair = _BankerPair;
        PlayerPair = _PlayerPair;
        Winner = _Winner;
        Shoe = _Shoe;
    }

    public Int64 DealID { get; private set; }
    public PlayerInfo[] Players { get; private set; }
    public bool BankerPair { get; private set; }
    public bool PlayerPair { get; private set; }
    public BccCellType Winner { get; private set; }
    public ShoeInfo Shoe { get; private set; }

    public override void Invoke()
    {
        EventSink.InvokeBaccaratStateResults(this);
    }
}
