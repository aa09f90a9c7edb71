/*
 * Carries one baccarat deal to the game: the dealt card places, the winning cell, both pair flags,
 * the seated players and the shoe, with the table and event IDs held by the base class. Invoke
 * hands the instance to EventSink, which raises the deal event.
 */
using System;
using Network;

/// <summary>
/// The cards of the deal with the winning cell and the pairs.
/// </summary>
public class BaccaratDealEventArgs : GameEventArgs
{
    public BaccaratDealEventArgs(UInt64 _TableID, Int64 _DealID, PlayerInfo[] _Players, BaccaratCardPlaceInfo[] _CardPlaces, BccCellType _Winner, bool _BankerPair, bool _PlayerPair, ShoeInfo _Shoe, UInt64 _EventID)
        : base(_TableID, _EventID)
    {
        // Values are stored as passed; the arrays are kept by reference, so changes made by the
        // caller still show here.
        DealID = _DealID;
        Players = _Players;
        CardPlaces = _CardPlaces;
        Winner = _Winner;
        BankerPair = _BankerPair;
        PlayerPair = _PlayerPair;
        Shoe = _Shoe;
    }

    public Int64 DealID { get; private set; }
    public PlayerInfo[] Players { get; private set; }
    public BaccaratCardPlaceInfo[] CardPlaces { get; private set; }
    public BccCellType Winner { get; private set; }
    public bool BankerPair { get; private set; }
    public bool PlayerPair { get; private set; }
    public ShoeInfo Shoe { get; private set; }

    public override void Invoke()
    {
        EventSink.InvokeBaccaratDeal(this);
    }
}
