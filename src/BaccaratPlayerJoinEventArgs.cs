using System;
using Network;

/// <summary>
/// A player sat down at a baccarat table.
/// </summary>
public class BaccaratPlayerJoinEventArgs : GameEventArgs
{
    public BaccaratPlayerJoinEventArgs(UInt64 _TableID, PlayerInfo _Player, UInt64 _EventID)
        : base(_TableID, _EventID)
    {
        Player = _Player;
    }

    public PlayerInfo Player { get; private set; }

    public override void Invoke()
    {
        EventSink.InvokeBaccaratPlayerJoin(this);
    }
}
