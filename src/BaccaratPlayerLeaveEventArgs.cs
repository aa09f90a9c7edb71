using System;
using Network;

/// <summary>
/// A player left the table (FromTable) or only stood up from the seat.
/// </summary>
public class BaccaratPlayerLeaveEventArgs : GameEventArgs
{
    public BaccaratPlayerLeaveEventArgs(UInt64 _TableID, UInt64 _PlayerID, bool _FromTable, UInt64 _EventID)
        : base(_TableID, _EventID)
    {
        PlayerID = _PlayerID;
        FromTable = _FromTable;
    }

    public UInt64 PlayerID { get; private set; }
    public bool FromTable { get; private set; }

    public override void Invoke()
    {
        EventSink.InvokeBaccaratPlayerLeave(this);
    }
}
