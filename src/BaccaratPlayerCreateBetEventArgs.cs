using System;
using Network;

/// <summary>
/// A player placed or confirmed bets; Player carries the bet cells.
/// </summary>
public class BaccaratPlayerCreateBetEventArgs : GameEventArgs
{
    public BaccaratPlayerCreateBetEventArgs(UInt64 _TableID, Int64 _DealID, BaccaratPlayerInfo _Player, UInt64 _EventID)
        : base(_TableID, _EventID)
    {
        DealID = _DealID;
        Player = _Player;
    }

    public Int64 DealID { get; private set; }
    public BaccaratPlayerInfo Player { get; private set; }

    public override void Invoke()
    {
        EventSink.InvokeBaccaratPlayerCreateBet(this);
    }
}
